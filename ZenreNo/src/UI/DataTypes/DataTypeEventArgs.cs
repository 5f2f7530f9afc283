using System;

namespace ZenreNo.UI.DataTypes
{
    /// <summary>
    /// Paramètres accompagnant un évènement d'un type de données
    /// </summary>
    public class DataTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Type de l'évènement d'IHM
        /// </summary>
        public DataTypeEventType EventType;
        /// <summary>
        /// Données associés
        /// </summary>
        public object Data;
        /// <summary>
        /// Arguments supplémentaires
        /// </summary>
        public EventArgs Args = new EventArgs();
        /// <summary>
        /// Anciennes et nouvelles valeurs (texte)
        /// </summary>
        public string oldVal = string.Empty, newVal = string.Empty;

        /// <summary>
        /// Constructeur de base
        /// </summary>
        /// <param name="tp"></param>
        /// <param name="oldval"></param>
        /// <param name="newval"></param>
        public DataTypeEventArgs(DataTypeEventType tp, string oldval, string newval)
        {
            // Data stays null and Args keeps its fresh empty EventArgs.
            EventType = tp;
            oldVal = oldval;
            newVal = newval;
        }
        public DataTypeEventArgs(DataTypeEventType tp, object data)
        {
            // oldVal and newVal stay empty strings, not null.
            EventType = tp;
            Data = data;
        }
        public DataTypeEventArgs(DataTypeEventType tp, object data, EventArgs args)
        {
            EventType = tp;
            Data = data;
            // A null args replaces the default, so Args can be null.
            Args = args;
        }
        /// <summary>
        /// Constructeur plus complet
        /// </summary>
        /// <param name="tp"></param>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <param name="oldval"></param>
        /// <param name="newval"></param>
        public DataTypeEventArgs(DataTypeEventType tp, object sender, EventArgs args, string oldval, string newval)
        {
            EventType = tp;
            // The sender is kept in Data, so handlers read it from there.
            Data = sender;
            Args = args;
            oldVal = oldval;
            newVal = newval;
        }

    }
}
