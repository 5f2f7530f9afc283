/*
 * Drives a Telerik RadProgressArea through RadProgressContext.Current during long module
 * operations. InitProgress sets localized labels, StartProgress zeroes the bars using totals kept
 * in ViewState, SetUpdateProgress moves them and ResetProgressSecTotal restarts the secondary bar
 * with a new total. EndProgress marks the operation complete. The totals must be set before
 * StartProgress, because it reads them from ViewState.
 */
using ZenreNo.Diagnostics;
using ZenreNo.Helpers;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.Web.UI.Upload;

namespace ZenreNo.UI.WebControls
{
    /// <summary>
    ///     Descendant of PortalCRMModuleControl that reports the progress of long operations in a RadProgressArea.
    /// </summary>
    public class PortalCrmProgressModuleControl :PortalCRMModuleControl
    {
        private RadProgressArea _ModuleProgressArea;
        /// <summary>
        /// A public counter for callers to track primary progress; this class never updates it.
        /// </summary>
        public int ProgressPrimCount;
        /// <summary>
        /// A secondary counter for callers; this class only resets it, in ResetProgressSecTotal.
        /// </summary>
        public int ProgressSecCount;

        public RadProgressArea ModuleProgressArea
        {
            get
            {
                if (_ModuleProgressArea == null)
                {
                    // Found by its ID, "RadProgressArea1", on the first access unless a caller has
                    // set the area through the setter.
                    _ModuleProgressArea = (RadProgressArea)FindControl("RadProgressArea1");
                }
                return _ModuleProgressArea;
            }
            set
            {
                _ModuleProgressArea = value;
            }
        }
        protected int ProgressPrimaryTotal
        {
            get
            {
                object o = ViewState["ProgressPrimaryTotal"];
                if (o != null)
                    return (int)o;
                return 0;
            }
            set { ViewState["ProgressPrimaryTotal"] = value; }
        }
        public int ProgressTotalSteps
        {
            get
            {
                object o = ViewState["ProgressTotalSteps"];
                if (o != null)
                    return (int)o;
                return 0;
            }
            set { ViewState["ProgressTotalSteps"] = value; }
        }

        public void InitProgress()
        {
            ModuleProgressArea.Localization.UploadedFiles = LocalizeHelper.Localize("PROGRESS_COMPLETED_STEPS", "Completed Steps: ");
            ModuleProgressArea.Localization.CurrentFileName = LocalizeHelper.Localize("PROGRESS_STEP", "Step: ");
            ModuleProgressArea.Localization.TotalFiles = LocalizeHelper.Localize("PROGRESS_TOTAL_STEPS", "Total Steps: ");
        }
        public void StartProgress()
        {
            RadProgressContext progress = RadProgressContext.Current;
            // The primary bar is set up only when a primary total exists; the secondary bar is
            // always reset.
            if (ProgressPrimaryTotal != 0)
            {
                progress.PrimaryTotal = ProgressPrimaryTotal;
                progress.PrimaryValue = "0";
                progress.PrimaryPercent = "0";
            }
            progress.SecondaryTotal = ProgressTotalSteps;
            progress.SecondaryValue = "0";
            progress.SecondaryPercent = "0";

            progress.CurrentOperationText = "Start";
        }
        public void ResetProgressSecTotal(int tot)
        {
            RadProgressContext progress = RadProgressContext.Current;

            // Stored in ViewState as well, so that later SetUpdateProgress calls compute
            // percentages against the new total.
            ProgressTotalSteps = tot;
            progress.SecondaryTotal = tot;
            ProgressSecCount = 0;
            progress.SecondaryValue = "0";
            progress.SecondaryPercent = "0";
        }

        public void EndProgress()
        {
            RadProgressContext progress = RadProgressContext.Current;
            progress.OperationComplete = true;
        }

        public void SetUpdateProgress(string text, int primVal, int secVal)
        {
            RadProgressContext progress = RadProgressContext.Current;
            // The primary bar is skipped when primVal is 0 or no total is set, which also avoids
            // dividing by zero; the bar then keeps its last value.
            if (primVal != 0 && ProgressPrimaryTotal != 0)
            {
                progress.PrimaryValue = primVal.ToString();
                // Integer percentage: primVal 3 of a total of 8 gives 300 / 8 = 37.
                progress.PrimaryPercent = ((primVal * 100) / ProgressPrimaryTotal).ToString();
            }

            if (ProgressTotalSteps != 0)
            {
                progress.SecondaryValue = secVal.ToString();
                progress.SecondaryPercent = ((secVal * 100) / ProgressTotalSteps).ToString();
            }
            progress.CurrentOperationText = text;
            // Checked after the update; a disconnected client raises CancelProgressException so
            // that the caller's loop stops.
            if (!Response.IsClientConnected)
            {
                throw new CancelProgressException();
            }
        }
    }
}
