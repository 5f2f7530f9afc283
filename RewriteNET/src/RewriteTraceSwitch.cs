/*
 * Holds a single static trace switch created with the name RewriteTrace.
 */
using ZenreNo.Diagnostics;

namespace Rewrite.NET
{
    public class RewriteTraceSwitch
    {
        public static ADNTraceSwitch Sw = new ADNTraceSwitch("RewriteTrace", "Trace Switch for the rewrite module");
    }
}
