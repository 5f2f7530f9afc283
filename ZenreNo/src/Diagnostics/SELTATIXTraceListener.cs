using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Web;

using ZenreNo.Configuration;
using ZenreNo.Settings;

namespace ZenreNo.Diagnostics
{
    
	/// <summary>
	/// This Trace Listener extends the functionality of an intrisic (default) trace listener
	/// 1. Emit a Header with a minimum rewriting in log file (target can contain Current Date).
	/// 2. Emit a Tail on closing.
	/// 3. Manage close and reopening of a log file when Current Date changed.
	/// </summary>
	public class SELTATIXTraceListener : TextWriterTraceListener
	{
		/// <summary>
		/// Static, so all instances share the current day, kept as yy-MM-dd in UTC; Flush compares
		/// against it to roll the file.
		/// </summary>
		static private string StartDate = string.Empty; //hold the latest date as yy-MM-dd
		private DateTime	  Date = DateTime.UtcNow;
		private string		 lastHeader = string.Empty; //last header recorded to measure if changes happen in Header
		private bool		   packHeaders = true; //pack Headers or not
		private bool		   verbose = true; //attach a header or not
		private bool		   identInfo = true; //ident the message with the headers (only if packHeaders is false)

        public SELTATIXTraceListener(string File, string name)
            : base(File, name)
        {
        }

        public SELTATIXTraceListener(string File, string name, bool packHdr, bool verB, bool ident)
          : base(File, name)
        {
            packHeaders = packHdr;
            verbose = verB;
            identInfo = ident;
        }

        /// <summary>
        /// Swaps to a new day's file. The lock on Trace.Listeners covers removal and re-adding so
        /// no other thread adds a second listener in between.
        /// </summary>
        public bool ChangeStorage()
		{
			bool done=false;
			//synchronize with opening the file and adding it to the listeners to avoid a double positionning
			lock(Trace.Listeners)
			{
				Trace.Listeners.Remove(this); //remove this listener
				// InitSorage finds no listener under the name after the removal, so it creates and
				// adds a new one.
				done=InitSorage(packHeaders, verbose, identInfo); //open a new file
				// Closes this old instance, writing its closing header into the old file.
				Close(); //close it
			}
			return done;
		}

        static public bool InitSorage(bool packHdr, bool verB, bool ident)
        {
			string Path=string.Empty; //sorage file
			bool Added = false;
            try
            {
                string sourceName = Config.TraceListener;
    
                // if the trace is activated, but the listener not installed
                // install the listener
                string dir = Config.AlternateLogLocation;
				// Sets the shared date before the file name is built, so the name and the rollover
				// check use the same day.
				StartDate = DateTime.UtcNow.ToString("yy-MM-dd");

				int i = 0;
				// Example: dir "logs\", source "App", day "24-03-05" gives
				// "logs\App-24-03-05000.log", then 001 and up while files exist.
				string file = String.Format("{0}{1}-{2}{3:D3}.log", dir, sourceName, StartDate, i);
				Path = System.IO.Path.GetFullPath(file);
				bool existFile = false;
				// Stops at 1000, so when numbers 000 to 999 are all taken, file 1000 is reused and
				// appended to.
				while(System.IO.File.Exists(Path) && i < 1000) //log are ended by a sequential number avoid going over 1000
				{
					i++;
					existFile = true;
					file = String.Format("{0}{1}-{2}{3:D3}.log", dir, sourceName, StartDate, i);
					Path = System.IO.Path.GetFullPath(file);
				}

				TraceListener Writer = Trace.Listeners[sourceName];
				// An existing listener with the same name is reused; in that case the newly chosen
				// path is not used.
				if (Writer == null)
				{
					Writer = new SELTATIXTraceListener(Path, sourceName, packHdr, verB, ident);
					Trace.Listeners.Add(Writer);
				}
				Writer.WriteLine(String.Format("{0}Starting Trace at : {1:u}, pack headers: {2}, mode verbose: {3}, mode ident: {4}, exist file: {5}.", System.Environment.NewLine, DateTime.UtcNow, packHdr, verB, ident, existFile));
				Added=true;
            }
            catch (Exception ex)
            {
				if(GlobalTraceSwitch.Sw.TraceError)
					Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Error Installing the Trace File : {0} ex : {1}", Path, ex), GlobalTraceSwitch.Sw.Info);
            }            
			return Added;
        }
        
		protected void WriteHeader()
		{
			WriteHeader(string.Empty);
		}
		
		protected void WriteHeader(string cat)
		{
			// With verbose off, no header is ever written.
			if (!verbose)
				return;
            PortalSettings portalSettings = null;
            object portalSettingsObject;
            if (HttpContext.Current != null)
            {
                portalSettingsObject = HttpContext.Current.Items["PortalSettings"];
                if (portalSettingsObject != null)
                {
                    portalSettings = (PortalSettings)portalSettingsObject;
                }
                
            }
            string sLastHeader = string.Empty;
            if (portalSettings != null)
            {
                sLastHeader = String.Format("{0} : Portal : {1}-{2} : {3}", DateTime.UtcNow.ToLongTimeString(), portalSettings.PortalID, portalSettings.PortalAlias, cat);
            }
            else
            {
                sLastHeader = String.Format("{0} : Portal :   -     : {1}", DateTime.UtcNow.ToLongTimeString(), cat);
            }
            // With packing on, a header equal to the previous one is skipped, so runs of lines
            // from the same second, portal and category share one header.
            if (packHeaders && sLastHeader.Equals(lastHeader))
				return;
			lastHeader = sLastHeader;

            base.WriteLine(lastHeader);
			
			
			if (!packHeaders && identInfo)
			{
				// Indents the message under its header only when headers are not packed.
				NeedIndent = false;
				base.Write(new string(' ', IndentLevel * IndentSize));
			}
		}

		public override void WriteLine(string str)
		{
			WriteHeader();
			base.WriteLine(str);
		}

		public override void WriteLine(object o, string cat)
		{
			WriteHeader(cat);
			base.WriteLine(o);
		}

		public override void WriteLine(string message, string cat)
		{
			WriteHeader(cat);
			base.WriteLine(message);
		}

		public override void WriteLine(object o)
		{
			WriteHeader();
			base.WriteLine(o);
		}

		public override void Write(string str)
		{
			WriteHeader();
			base.Write (str);
		}

		public override void Write(object o, string cat)
		{
			WriteHeader(cat);
			base.Write (o);
		}

		public override void Write(string message, string cat)
		{
			WriteHeader(cat);
			base.Write(message);
		}

		public override void Write(object o)
		{
			WriteHeader();
			base.Write (o);
		}

		public override void Fail(string o)
		{
			base.Fail (o);
		}

		public override void Fail(string o, string s)
		{
			base.Fail (o, s);
		}

		public override void Flush()
		{
			base.Flush ();
			// Every flush checks the UTC day and moves to a new file once the day changes.
			string _StartDate=DateTime.UtcNow.ToString("yy-MM-dd");
			if(_StartDate!=StartDate)
			{
				StartDate=_StartDate;
				ThreadPool.QueueUserWorkItem(delegate { ChangeStorage(); });
			}
		}

		public override void Close()
		{
			// The last header and "Closing Trace" are written before the underlying writer closes.
			WriteHeader();
			base.Write("Closing Trace");
			base.Close ();
		}
	}
}
