using System;
using System.ComponentModel;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ZenreNo.UI.Consts;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.DataTypes
{
	/// <summary>
	/// Défini un champ de type texte, avec sa gestion multiligne
	/// </summary>
	public class StringDataType : BaseDataType
	{
		/// <summary>
		/// Représentation texte ou multiligne
		/// </summary>
		private TextMode _StringTextMode;

		/// <summary>
		/// Type de représentation du champ
		/// </summary>
		public TextMode StringTextMode { get { return _StringTextMode; } set { _StringTextMode = value; } }

		/// <summary>
		/// conteneur du nombre de lignes
		/// </summary>
		private int _nbLines = 1;
		/// <summary>
		/// Nombre de lignes pour un champ multiligne
		/// </summary>
		public int NbLines { get { return _nbLines; } set { _nbLines = value; if (value > 1) _StringTextMode = TextMode.MultiLine; } }

		/// <summary>
		/// Conteneur pour le texte affiché si le champ ne comporte pas de valeur
		/// </summary>
		private string _EmptyMessage = string.Empty;
		/// <summary>
		/// Texte à afficher si le champ est vide
		/// </summary>
		public string EmptyMessage { get { return _EmptyMessage; } set { _EmptyMessage = value; } }

		/// <summary>
		/// Initialisation du type de champ
		/// </summary>
		public StringDataType() : base()
		{
			InnerDataType = PropertiesDataType.String;
		}

		/// <summary>
		/// Constructeur d'un champ avec un nombre de lignes spécifié
		/// </summary>
		/// <param name="nblines">nombre de lignes</param>
		public StringDataType(int nblines) : base()
		{ 
			InnerDataType = PropertiesDataType.String;
			// A count of 1 or less keeps the default of one line and Text mode.
			if (nblines > 1)
			{
				_StringTextMode = TextMode.MultiLine;
				_nbLines = nblines;
			}
		}

		/// <summary>
		/// Instanciation de l'objet, avec une valeur
		/// </summary>
		/// <param name="value">valeur du champ</param>
		public StringDataType(string value) : base()
		{
			InnerDataType = PropertiesDataType.String;
			this.Val = value;
		}

		/// <summary>
		/// Initialisation des composants du champ, et évaluation du mode d'affichage (RadTextBox:Texte / MultiLine et ou TextBox: Texte / MultiLine)
		/// </summary>
		protected override void InitializeComponents()
		{
			 // The invariant culture keeps this trace text the same whatever culture the server
			 // runs under.
			 if (ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.TraceVerbose)
	            System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]StringDataType InitializeComponents StringDataType UseRadControl: {0}, StringTextMode: {1}",
	                _UsesRadControl, _StringTextMode), ZenreNo.Diagnostics.DataTypeTraceSwitch.Sw.Info);
			// The casts below rely on the base call leaving innerControl as a RadTextBox when
			// UseRadControl is set, or a TextBox otherwise. A mismatch throws
			// InvalidCastException.
			base.InitializeComponents();
			// In Text mode the control is left as the base set it, so a single-line field gets no
			// row count and no empty-field hint here.
			if (StringTextMode != TextMode.Text)
			{
				if (UseRadControl)
				{
					Telerik.Web.UI.RadTextBox rad = (Telerik.Web.UI.RadTextBox)innerControl;
					// Any mode other than MultiLine becomes Password. Rows is set only for
					// MultiLine.
					rad.TextMode = StringTextMode == TextMode.MultiLine ? Telerik.Web.UI.InputMode.MultiLine : Telerik.Web.UI.InputMode.Password;
					if (rad.TextMode == Telerik.Web.UI.InputMode.MultiLine)
						rad.Rows = this.NbLines;
					// The hint is applied only to RadTextBox, and only in multiline or password
					// mode.
					rad.EmptyMessage = EmptyMessage;
				}
				else
				{
					TextBox tb = (TextBox)innerControl;
					// The plain TextBox branch sets no empty-field hint.
					tb.TextMode = StringTextMode == TextMode.MultiLine ? TextBoxMode.MultiLine : TextBoxMode.Password;
					if (tb.TextMode == TextBoxMode.MultiLine)
						tb.Rows = this.NbLines;
				}
			}
		}

        public override string Description
        {
            get { return "String"; }
        }
	}
}
