namespace CrmSdk.CRM3 {
    
    
    /// <summary>
    /// The valid time zone default values defined in TimeZoneDefinition.xml in the Server\params directory
    /// </summary>
    public sealed class TimeZoneCode {
        
        /// <summary>
        /// -1 means no time zone; 0 is already a real zone (Dateline), so do not use 0 to mean
        /// unset.
        /// </summary>
        public const int None = -1;
        
        /// <summary>
        /// UMT-12:00 DATELINE
        /// </summary>
        public const int DatelineStandardTime = 0;
        
        /// <summary>
        /// UMT-11:00 SAMOA
        /// </summary>
        public const int SamoaStandardTime = 1;
        
        /// <summary>
        /// UMT-10:00 HAWAIIAN
        /// </summary>
        public const int HawaiianStandardTime = 2;
        
        /// <summary>
        /// UMT-09:00 ALASKAN
        /// </summary>
        public const int AlaskanStandardTime = 3;
        
        /// <summary>
        /// UMT-08:00 PACIFIC
        /// </summary>
        public const int PacificStandardTime = 4;
        
        /// <summary>
        /// UMT-07:00 MOUNTAIN
        /// </summary>
        public const int MountainStandardTime = 10;
        
        /// <summary>
        /// UMT-07:00 MEXICO2
        /// </summary>
        public const int MexicoStandardTime2 = 13;
        
        /// <summary>
        /// UMT-07:00 US MOUNTAIN
        /// </summary>
        public const int UsMountainStandardTime = 15;
        
        /// <summary>
        /// UMT-06:00 CENTRAL
        /// </summary>
        public const int CentralStandardTime = 20;
        
        /// <summary>
        /// UMT-06:00 CANADA CENTRAL
        /// </summary>
        public const int CanadaCentralStandardTime = 25;
        
        /// <summary>
        /// UMT-06:00 MEXICO
        /// </summary>
        public const int MexicoStandardTime = 30;
        
        /// <summary>
        /// UMT-06:00 CENTRAL AMERICA
        /// </summary>
        public const int CentralAmericaStandardTime = 33;
        
        /// <summary>
        /// UMT-05:00 EASTERN
        /// </summary>
        public const int EasternStandardTime = 35;
        
        /// <summary>
        /// UMT-05:00 US EASTERN
        /// </summary>
        public const int UsEasternStandardTime = 40;
        
        /// <summary>
        /// UMT-05:00 SA PACIFIC
        /// </summary>
        public const int SaPacificStandardTime = 45;
        
        /// <summary>
        /// UMT-04:00 ATLANTIC
        /// </summary>
        public const int AtlanticStandardTime = 50;
        
        /// <summary>
        /// UMT-04:00 SA WESTERN
        /// </summary>
        public const int SaWesternStandardTime = 55;
        
        /// <summary>
        /// UMT-04:00 PACIFIC SA
        /// </summary>
        public const int PacificSaStandardTime = 56;
        
        /// <summary>
        /// UMT-03:30 NEWFOUNDLAND
        /// </summary>
        public const int NewfoundlandStandardTime = 60;
        
        /// <summary>
        /// UMT-03:00 EAST SOUTH AMERICA
        /// </summary>
        public const int EastSouthAmericaStandardTime = 65;
        
        /// <summary>
        /// UMT-03:00 SA EASTERN
        /// </summary>
        public const int SaEasternStandardTime = 70;
        
        /// <summary>
        /// UMT-03:00 GREENLAND
        /// </summary>
        public const int GreenlandStandardTime = 73;
        
        /// <summary>
        /// UMT-02:00 MID ATLANTIC
        /// </summary>
        public const int MidAtlanticStandardTime = 75;
        
        /// <summary>
        /// UMT-01:00 AZORES
        /// </summary>
        public const int AzoresStandardTime = 80;
        
        /// <summary>
        /// UMT-01:00 CAPE VERDE
        /// </summary>
        public const int CapeVerdeStandardTime = 83;
        
        /// <summary>
        /// UMT GMT
        /// </summary>
        public const int GmtStandardTime = 85;
        
        /// <summary>
        /// UMT GREENWICH
        /// </summary>
        public const int GreenwichStandardTime = 90;
        
        /// <summary>
        /// UMT+01:00 CENTRAL EUROPE
        /// </summary>
        public const int CentralEuropeStandardTime = 95;
        
        /// <summary>
        /// UMT+01:00 CENTRAL EUROPEAN
        /// </summary>
        public const int CentralEuropeanStandardTime = 100;
        
        /// <summary>
        /// UMT+01:00 ROMANCE
        /// </summary>
        public const int RomanceStandardTime = 105;
        
        /// <summary>
        /// UMT+01:00 W EUROPE
        /// </summary>
        public const int WestEuropeStandardTime = 110;
        
        /// <summary>
        /// UMT+01:00 WEST CENTRAL AFRICA
        /// </summary>
        public const int WestCentralAfricaStandardTime = 113;
        
        /// <summary>
        /// UMT+02:00 EAST EUROPE
        /// </summary>
        public const int EastEuropeStandardTime = 115;
        
        /// <summary>
        /// UMT+02:00 EGYPT
        /// </summary>
        public const int EgyptStandardTime = 120;
        
        /// <summary>
        /// UMT+02:00 FLE
        /// </summary>
        public const int FleStandardTime = 125;
        
        /// <summary>
        /// UMT+02:00 GTB
        /// </summary>
        public const int GtbStandardTime = 130;
        
        /// <summary>
        /// UMT+02:00 ISRAEL
        /// </summary>
        public const int IsraelStandardTime = 135;
        
        /// <summary>
        /// UMT+02:00 SOUTH AFRICA
        /// </summary>
        public const int SouthAfricaStandardTime = 140;
        
        /// <summary>
        /// UMT+03:00 RUSSIAN
        /// </summary>
        public const int RussianStandardTime = 145;
        
        /// <summary>
        /// UMT+03:00 ARAB
        /// </summary>
        public const int ArabStandardTime = 150;
        
        /// <summary>
        /// UMT+03:00 EAST AFRICA
        /// </summary>
        public const int EastAfricaStandardTime = 155;
        
        /// <summary>
        /// UMT+03:00 ARABIC
        /// </summary>
        public const int ArabicStandardTime = 158;
        
        /// <summary>
        /// UMT+03:30 IRAN
        /// </summary>
        public const int IranStandardTime = 160;
        
        /// <summary>
        /// UMT+04:00 ARABIAN
        /// </summary>
        public const int ArabianStandardTime = 165;
        
        /// <summary>
        /// UMT+04:00 CAUCASUS
        /// </summary>
        public const int CaucasusStandardTime = 170;
        
        /// <summary>
        /// UMT+04:30 AFGHANISTAN
        /// </summary>
        public const int AfghanistanStandardTime = 175;
        
        /// <summary>
        /// UMT+05:00 EKATERINBURG
        /// </summary>
        public const int EkaterinburgStandardTime = 180;
        
        /// <summary>
        /// UMT+05:00 WEST ASIA
        /// </summary>
        public const int WestAsiaStandardTime = 185;
        
        /// <summary>
        /// UMT+05:30 INDIA
        /// </summary>
        public const int IndiaStandardTime = 190;
        
        /// <summary>
        /// UMT+05:45 NEPAL
        /// </summary>
        public const int NepalStandardTime = 193;
        
        /// <summary>
        /// UMT+06:00 CENTRAL ASIA
        /// </summary>
        public const int CentralAsiaStandardTime = 195;
        
        /// <summary>
        /// UMT+06:00 SRI LANKA
        /// </summary>
        public const int SriLankaStandardTime = 200;
        
        /// <summary>
        /// UMT+06:00 N CENTRAL ASIA
        /// </summary>
        public const int NorthCentralAsiaStandardTime = 201;
        
        /// <summary>
        /// UMT+06:30 MYANMAR
        /// </summary>
        public const int MyanmarStandardTime = 203;
        
        /// <summary>
        /// UMT+07:00 SE ASIA
        /// </summary>
        public const int SeAsiaStandardTime = 205;
        
        /// <summary>
        /// UMT+07:00 NORTH ASIA
        /// </summary>
        public const int NorthAsiaStandardTime = 207;
        
        /// <summary>
        /// UMT+08:00 CHINA
        /// </summary>
        public const int ChinaStandardTime = 210;
        
        /// <summary>
        /// UMT+08:00 SINGAPORE
        /// </summary>
        public const int SingaporeStandardTime = 215;
        
        /// <summary>
        /// UMT+08:00 TAIPEI
        /// </summary>
        public const int TaipeiStandardTime = 220;
        
        /// <summary>
        /// UMT+08:00 W AUSTRALIA
        /// </summary>
        public const int WestAustraliaStandardTime = 225;
        
        /// <summary>
        /// UMT+08:00 NORTH ASIA EAST
        /// </summary>
        public const int NorthAsiaEastStandardTime = 227;
        
        /// <summary>
        /// UMT+09:00 KOREA
        /// </summary>
        public const int KoreaStandardTime = 230;
        
        /// <summary>
        /// UMT+09:00 TOKYO
        /// </summary>
        public const int TokyoStandardTime = 235;
        
        /// <summary>
        /// UMT+09:00 YAKUTSK
        /// </summary>
        public const int YakutskStandardTime = 240;
        
        /// <summary>
        /// UMT+09:30 AUS CENTRAL
        /// </summary>
        public const int AusCentralStandardTime = 245;
        
        /// <summary>
        /// UMT+09:30 CEN AUSTRALIA
        /// </summary>
        public const int CentralAustraliaStandardTime = 250;
        
        /// <summary>
        /// UMT+10:00 AUS EASTERN
        /// </summary>
        public const int AusEasternStandardTime = 255;
        
        /// <summary>
        /// UMT+10:00 E AUSTRALIA
        /// </summary>
        public const int EastAustraliaStandardTime = 260;
        
        /// <summary>
        /// UMT+10:00 TASMANIA
        /// </summary>
        public const int TasmaniaStandardTime = 265;
        
        /// <summary>
        /// UMT+10:00 VLADIVOSTOK
        /// </summary>
        public const int VladivostokStandardTime = 270;
        
        /// <summary>
        /// UMT+10:00 WEST PACIFIC
        /// </summary>
        public const int WestPacificStandardTime = 275;
        
        /// <summary>
        /// UMT+11:00 CENTRAL PACIFIC
        /// </summary>
        public const int CentralPacificStandardTime = 280;
        
        /// <summary>
        /// UMT+12:00 FIJI
        /// </summary>
        public const int FijiStandardTime = 285;
        
        /// <summary>
        /// UMT+12:00 NEW ZEALAND
        /// </summary>
        public const int NewZealandStandardTime = 290;
        
        /// <summary>
        /// UMT+13:00 TONGA
        /// </summary>
        public const int TongaStandardTime = 300;
    }
    
    /// <summary>
    /// Workflow process type. Only the first option set is currently used for workflow and dialog. The other option sets are reserved for future.
    /// </summary>
    public sealed class WorkflowProcessType {
        
        /// <summary>
        /// 0 is the unset value for a workflow process type.
        /// </summary>
        public const int None = 0;
        
        /// <summary>
        /// Only WorkflowProcess is in use for workflow and dialog, per the class summary; the other
        /// values are reserved.
        /// </summary>
        public const int WorkflowProcess = 1;
        
        public const int ObjectProcess = 2;
        
        /// <summary>
        /// Template codes start at 1000 and mirror 0 to 2, so 1001 is the template form of 1 and
        /// 1002 of 2.
        /// </summary>
        public const int ProcessTemplate = 1000;
        
        public const int WorkflowProcessTemplate = 1001;
        
        public const int ObjectProcessTemplate = 1002;
    }
}
