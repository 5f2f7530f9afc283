/*
 * Marks a plugin class with image settings, given by the image type, step id, message property
 * name and entity alias. AllowMultiple lets one class carry several images.
 */
using System;

namespace ZenreNo.CRMWrapper.Plugins
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PluginImageAttribute : Attribute
    {
        public PluginImageAttribute(ImageType imageType,
                                    string stepId,
                                    string messagePropertyName,
                                    string entityAlias)
        {
            this.ImageType = imageType;
            StepId = stepId;
            MessagePropertyName = messagePropertyName;
            EntityAlias = entityAlias;
        }

        public ImageType ImageType { get; private set; }

        public string StepId { get; private set; }
        public string MessagePropertyName { get; private set; }
        public string EntityAlias { get; private set; }
        /// <summary>
        /// Unlike the other four values, this one has a public setter, so it can be given as a
        /// named argument in the attribute usage.
        /// </summary>
        public string Attributes { get; set; }
    }
}
