/*
 * Wraps one OleDb connection to a Jet database file and answers lookups from three built-in string
 * tables. ConnectDB must succeed before ExecuteQuery, ReadFromDB or ExistInDB can reach any data.
 * Those four methods catch their exceptions and report failure through the return value ("KO" plus
 * a message, null, or false). The tables are jagged string arrays indexed by the COL_, COLGA_ and
 * COLDS_ constants and searched with LINQ: Geometria rows by type and TO_PLT value, GeoAletta rows
 * by series and model or by series id and height, DatiSped rows by trimmed key. Two GeoAletta
 * lookups read the current input from ModInterfaccia.dataInp and go through
 * TornaID_SerieInGeometria to turn its Serie into a Geometria id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace RecuBox
{
    /// <summary>
    /// Each instance holds its own connection in conn, while the three lookup tables are static and
    /// shared by every instance.
    /// </summary>
    public class cDB
    {
        /// <summary>
        /// Stays null until ConnectDB first runs past its file check. ConnectDB then reuses this
        /// same object on every later call, and the query methods all run their commands on it.
        /// </summary>
        public OleDbConnection conn;

        /// <summary>
        /// Column indexes into each Geometria row. Every lookup below reads the table through these
        /// constants and never through literal positions.
        /// </summary>
        private const int COL_ID = 0;
        private const int COL_TIPO = 1;
        private const int COL_PARAMETRO = 2;
        private const int COL_TO_PLT = 3;
        private const int COL_VALORESPECIFICO = 4;
        private const int COL_ORDINE = 5;
        private const int COL_SERIE = 6;

        /// <summary>
        /// Column indexes into each GeoAletta row. COLGA_ID is matched against a Geometria ID,
        /// while COLGA_SERIE and COLGA_MODELLO are matched against plain text.
        /// </summary>
        private const int COLGA_ID = 0;
        private const int COLGA_SERIE = 1;
        private const int COLGA_MODELLO = 2;
        private const int COLGA_H_ALETTA = 3;
        private const int COLGA_TO_PLT = 4;
        private const int COLGA_TAGLIOALETTAE = 5;
        private const int COLGA_ID_MODINCROCI = 6;

        /// <summary>
        /// Column indexes into each DatiSped row: the key looked up by TornaDatiSped and the text
        /// returned by TornaDescrizioneSped.
        /// </summary>
        private const int COLDS_PORTO = 0;
        private const int COLDS_DESCRIZIONE = 1;


        /// <summary>
        /// Every ID here is distinct, and rows of one TIPO form one group. Lookups compare cells as
        /// exact strings, so the MODELLO texts "07", " 07" and "  07" are three separate rows; they
        /// are told apart by their leading spaces and by their SERIE value B, F or X. Every MODELLO
        /// row has TO_PLT "999", and so do the first POSIZIONEPERNO and FORMA_PERNO rows. Within
        /// every other TIPO the TO_PLT values are distinct.
        /// </summary>
        static readonly string[][] Geometria = new string[][] {
            new string[] {"0","SERIE","All","0",null,"0",null},
            new string[] {"1","SERIE","B","2",null,"2",null},
            new string[] {"4","SERIE","F","1",null,"3",null},
            new string[] {"6","SERIE","A","10",null,"4",null},
            new string[] {"7","SERIE","E","12",null,"5",null},
            new string[] {"8","SERIE","X","14",null,"1",null},
            new string[] {"19","PASSO","Free","0",null,"1",null},
            new string[] {"20","PASSO","T","11",null,"2",null},
            new string[] {"21","PASSO","X","10",null,"3",null},
            new string[] {"22","PASSO","U","9",null,"4",null},
            new string[] {"23","PASSO","R","8",null,"5",null},
            new string[] {"24","PASSO","S","4",null,"6",null},
            new string[] {"25","PASSO","N","5",null,"7",null},
            new string[] {"26","PASSO","C","1",null,"8",null},
            new string[] {"27","PASSO","M","2","PassoM","9",null},
            new string[] {"28","PASSO","L","3",null,"10",null},
            new string[] {"29","PASSO","W","6",null,"11",null},
            new string[] {"30","PASSO","F","7",null,"12",null},
            new string[] {"31","PASSO","E","12",null,"13",null},
            new string[] {"40","MATERIALE","AL - Alluminium","1",null,"1",null},
            new string[] {"41","MATERIALE","AC - Epoxy Protection","2","MaterialeAC","2",null},
            new string[] {"42","MATERIALE","AB - B Blue","3","MaterialeAB","3",null},
            new string[] {"80","TEMPERATURA","N","0",null,"1",null},
            new string[] {"81","TEMPERATURA","D","1",null,"2",null},
            new string[] {"82","TEMPERATURA","V","2",null,"3",null},
            new string[] {"100","MODELLO","03","999",null,"2",null},
            new string[] {"101","MODELLO","04","999",null,"3",null},
            new string[] {"102","MODELLO","05","999",null,"4",null},
            new string[] {"103","MODELLO","06","999",null,"5",null},
            new string[] {"104","MODELLO","07","999",null,"6","B"},
            new string[] {"105","MODELLO","08","999",null,"8","B"},
            new string[] {"106","MODELLO","09","999",null,"10","B"},
            new string[] {"107","MODELLO","10","999",null,"11","B"},
            new string[] {"108","MODELLO","12","999",null,"13","B"},
            new string[] {"109","MODELLO","14","999",null,"14","B"},
            new string[] {"110","MODELLO","16","999",null,"16","B"},
            new string[] {"111","MODELLO","18","999",null,"18","B"},
            new string[] {"112","MODELLO","20","999",null,"19","B"},
            new string[] {"113","MODELLO","24","999",null,"21","B"},
            new string[] {"114","MODELLO","75","999",null,"7",null},
            new string[] {"115","MODELLO","85","999",null,"9",null},
            new string[] {"120","TELAIO","Standard","0",null,"1",null},
            new string[] {"121","TELAIO","TV - Painted","1","TelaioVerniciato","2",null},
            new string[] {"122","TELAIO","TA - Aluminium","2",null,"3",null},
            new string[] {"123","TELAIO","TW - Aluminium Painted","3",null,"4",null},
            new string[] {"140","FIANCHI","Optimazed","0",null,"1",null},
            new string[] {"141","FIANCHI","AZ - Reduced","1",null,"2",null},
            new string[] {"142","FIANCHI","AR - Straight Bended","2",null,"3",null},
            new string[] {"143","FIANCHI","AE - Bended","3",null,"4",null},
            new string[] {"144","FIANCHI","AF - Bended 20mm","4",null,"5",null},
            new string[] {"199","SIGILLATURA","Optimazed","0",null,"1",null},
            new string[] {"200","SIGILLATURA","SC-Additional seal.","1","SealingSC","2",null},
            new string[] {"202","SIGILLATURA","DC- IEC Application","2","SealingDC","3",null},
            new string[] {"203","SIGILLATURA","SV- Orizzontal Plates","3","SealingSV","4",null},
            new string[] {"240","SERRANDERICIRCOLO","--","0",null,"1",null},
            new string[] {"241","SERRANDERICIRCOLO","R","20",null,"2",null},
            new string[] {"242","SERRANDERICIRCOLO","I","21",null,"3",null},
            new string[] {"243","SERRANDERICIRCOLO","G","22",null,"4",null},
            new string[] {"244","SERRANDERICIRCOLO","T","23",null,"5",null},
            new string[] {"245","SERRANDERICIRCOLO","H","24",null,"6",null},
            new string[] {"246","SERRANDERICIRCOLO","K","25",null,"7",null},
            new string[] {"260","SERRANDEMATERIALE","No Damper","0","NoSerranda","1",null},
            new string[] {"261","SERRANDEMATERIALE","Alluminium","1","SerrandaAL","2",null},
            new string[] {"262","SERRANDEMATERIALE","No Plastic","3",null,"3",null},
            new string[] {"263","SERRANDEMATERIALE","Painted","2",null,"4",null},
            new string[] {"264","SERRANDEMATERIALE","No Plastic Painted","4",null,"5",null},
            new string[] {"265","SERRANDEMATERIALE","Atex","5",null,"6",null},
            new string[] {"279","POSIZIONEPERNO","-","999",null,"1",null},
            new string[] {"280","POSIZIONEPERNO","A","0",null,"2",null},
            new string[] {"281","POSIZIONEPERNO","B","1",null,"3",null},
            new string[] {"282","POSIZIONEPERNO","C","2",null,"4",null},
            new string[] {"283","POSIZIONEPERNO","D","3",null,"5",null},
            new string[] {"284","POSIZIONEPERNO","E","4",null,"6",null},
            new string[] {"285","POSIZIONEPERNO","F","5",null,"7",null},
            new string[] {"298","FORMA_PERNO","-","999",null,"0",null},
            new string[] {"299","FORMA_PERNO","B","2",null,"2",null},
            new string[] {"300","FORMA_PERNO","A","1",null,"1",null},
            new string[] {"302","FORMA_PERNO","C","3",null,"3",null},
            new string[] {"303","FORMA_PERNO","D","4",null,"4",null},
            new string[] {"304","FORMA_PERNO","E","5",null,"5",null},
            new string[] {"305","FORMA_PERNO","F","6",null,"6",null},
            new string[] {"306","FORMA_PERNO","G","7",null,"7",null},
            new string[] {"307","FORMA_PERNO","H","8",null,"8",null},
            new string[] {"308","FORMA_PERNO","M","9",null,"9",null},
            new string[] {"309","FORMA_PERNO","N","10",null,"10",null},
            new string[] {"310","FORMA_PERNO","O","11",null,"11",null},
            new string[] {"311","FORMA_PERNO","P","12",null,"12",null},
            new string[] {"312","FORMA_PERNO","L","13",null,"13",null},
            new string[] {"313","FORMA_PERNO","R","14",null,"14",null},
            new string[] {"314","FORMA_PERNO","S","15",null,"15",null},
            new string[] {"380","BYPASS_SIDE","No ByPass","0","NoBypass","1",null},
            new string[] {"381","BYPASS_SIDE","Lateral","1","ByPassLaterale","2",null},
            new string[] {"382","BYPASS_SIDE","Central","2","ByPassCentrale","3",null},
            new string[] {"500","MODELLO","-","999",null,"1",null},
            new string[] {"501","MODELLO","0807","999",null,"20",null},
            new string[] {"502","MODELLO","0806","999",null,"21",null},
            new string[] {"503","MODELLO","0907","999",null,"22",null},
            new string[] {"504","MODELLO","0908","999",null,"23",null},
            new string[] {"505","MODELLO","1008","999",null,"24",null},
            new string[] {"506","MODELLO","1009","999",null,"25",null},
            new string[] {"507","MODELLO","1210","999",null,"26",null},
            new string[] {"508","MODELLO","1211","999",null,"27",null},
            new string[] {"509","MODELLO","12XM","999",null,"28",null},
            new string[] {"510","MODELLO","14XM","999",null,"29",null},
            new string[] {"511","MODELLO","16XM","999",null,"30",null},
            new string[] {"512","MODELLO","20XM","999",null,"31",null},
            new string[] {"513","MODELLO","15","999",null,"14",null},
            new string[] {"514","MODELLO","17","999",null,"16",null},
            new string[] {"550","MODELLO"," 07","999",null,"6","F"},
            new string[] {"551","MODELLO"," 08","999",null,"7","F"},
            new string[] {"552","MODELLO"," 09","999",null,"8","F"},
            new string[] {"553","MODELLO"," 10","999",null,"9","F"},
            new string[] {"554","MODELLO"," 12","999",null,"10","F"},
            new string[] {"555","MODELLO"," 14","999",null,"11","F"},
            new string[] {"556","MODELLO"," 16","999",null,"12","F"},
            new string[] {"557","MODELLO"," 18","999",null,"13","F"},
            new string[] {"558","MODELLO"," 20","999",null,"14","F"},
            new string[] {"559","MODELLO"," 24","999",null,"15","F"},
            new string[] {"560","MODELLO"," 27","999",null,"16","F"},
            new string[] {"561","MODELLO"," 30","999",null,"17","F"},
            new string[] {"562","MODELLO"," 36","999",null,"18","F"},
            new string[] {"563","MODELLO","  11","999",null,"10","X"},
            new string[] {"564","MODELLO","  22","999",null,"16","X"},
            new string[] {"565","MODELLO","  07","999",null,"6","X"},
            new string[] {"566","MODELLO","  08","999",null,"7","X"},
            new string[] {"567","MODELLO","  09","999",null,"8","X"},
            new string[] {"568","MODELLO","  10","999",null,"9","X"},
            new string[] {"569","MODELLO","  12","999",null,"11","X"},
            new string[] {"570","MODELLO","  14","999",null,"12","X"},
            new string[] {"571","MODELLO","  16","999",null,"13","X"},
            new string[] {"572","MODELLO","  18","999",null,"14","X"},
            new string[] {"573","MODELLO","  20","999",null,"15","X"},
            new string[] {"574","MODELLO","  24","999",null,"17","X"}};

        /// <summary>
        /// COLGA_ID holds the ID of the Geometria SERIE row whose PARAMETRO equals COLGA_SERIE (1
        /// B, 4 F, 6 A, 7 E, 8 X), or 0 on TUTTE rows. COLGA_ID_MODINCROCI holds the ID of a
        /// Geometria MODELLO row, except on TUTTE rows, where it is 0. Within one COLGA_ID every
        /// H_ALETTA value is distinct, so a height lookup matches at most one row. TAGLIOALETTAE is
        /// non-zero only on E rows.
        /// </summary>
        static readonly string[][] GeoAletta = new string[][] {
            new string[] {"4","F","36","3615","16","0","562"},
            new string[] {"8","X","07","705","7","0","565"},
            new string[] {"8","X","08","805","9","0","566"},
            new string[] {"8","X","09","905","11","0","567"},
            new string[] {"8","X","10","1005","12","0","568"},
            new string[] {"8","X","12","1205","14","0","569"},
            new string[] {"8","X","14","1410","15","0","570"},
            new string[] {"8","X","16","1610","17","0","571"},
            new string[] {"8","X","18","1810","19","0","572"},
            new string[] {"8","X","20","2010","20","0","573"},
            new string[] {"8","X","24","2410","22","0","574"},
            new string[] {"8","X","11","1105","13","0","563"},
            new string[] {"8","X","22","2210","21","0","564"},
            new string[] {"0","TUTTE","03","300","3","0","0"},
            new string[] {"0","TUTTE","04","400","4","0","0"},
            new string[] {"0","TUTTE","05","500","5","0","0"},
            new string[] {"0","TUTTE","06","600","6","0","0"},
            new string[] {"0","TUTTE","07","705","7","0","0"},
            new string[] {"0","TUTTE","08","805","8","0","0"},
            new string[] {"0","TUTTE","09","905","9","0","0"},
            new string[] {"0","TUTTE","10","1005","10","0","0"},
            new string[] {"0","TUTTE","12","1205","11","0","0"},
            new string[] {"0","TUTTE","14","1410","12","0","0"},
            new string[] {"0","TUTTE","16","1610","13","0","0"},
            new string[] {"0","TUTTE","18","1810","14","0","0"},
            new string[] {"0","TUTTE","20","2010","15","0","0"},
            new string[] {"0","TUTTE","24","2410","16","0","0"},
            new string[] {"1","B","75","755","8","0","114"},
            new string[] {"1","B","85","855","10","0","115"},
            new string[] {"1","B","15","1510","16","0","513"},
            new string[] {"1","B","17","1710","18","0","514"},
            new string[] {"1","B","03","300","3","0","100"},
            new string[] {"1","B","04","400","4","0","101"},
            new string[] {"1","B","05","500","5","0","102"},
            new string[] {"1","B","06","600","6","0","103"},
            new string[] {"1","B","07","705","7","0","104"},
            new string[] {"1","B","08","805","9","0","105"},
            new string[] {"1","B","09","905","11","0","106"},
            new string[] {"1","B","10","1005","12","0","107"},
            new string[] {"1","B","12","1205","14","0","108"},
            new string[] {"1","B","14","1410","15","0","109"},
            new string[] {"1","B","16","1610","17","0","110"},
            new string[] {"1","B","18","1810","19","0","111"},
            new string[] {"1","B","20","2010","20","0","112"},
            new string[] {"1","B","24","2410","22","0","113"},
            new string[] {"4","F","07","705","4","0","550"},
            new string[] {"4","F","08","805","5","0","551"},
            new string[] {"4","F","09","905","6","0","552"},
            new string[] {"4","F","10","1005","7","0","553"},
            new string[] {"4","F","12","1205","8","0","554"},
            new string[] {"4","F","14","1410","9","0","555"},
            new string[] {"4","F","16","1610","10","0","556"},
            new string[] {"4","F","18","1810","11","0","557"},
            new string[] {"4","F","20","2010","12","0","558"},
            new string[] {"4","F","24","2410","13","0","559"},
            new string[] {"6","A","75","755","8","0","114"},
            new string[] {"6","A","85","855","10","0","115"},
            new string[] {"6","A","15","1510","16","0","513"},
            new string[] {"6","A","17","1710","18","0","514"},
            new string[] {"6","A","03","300","3","0","100"},
            new string[] {"6","A","04","400","4","0","101"},
            new string[] {"6","A","05","500","5","0","102"},
            new string[] {"6","A","06","600","6","0","103"},
            new string[] {"6","A","07","705","7","0","104"},
            new string[] {"6","A","08","805","9","0","105"},
            new string[] {"6","A","09","905","11","0","106"},
            new string[] {"6","A","10","1005","12","0","107"},
            new string[] {"6","A","12","1205","14","0","108"},
            new string[] {"6","A","14","1410","15","0","109"},
            new string[] {"6","A","16","1610","17","0","110"},
            new string[] {"6","A","18","1810","19","0","111"},
            new string[] {"6","A","20","2010","20","0","112"},
            new string[] {"6","A","24","2410","22","0","113"},
            new string[] {"7","E","0806","575","9","230","502"},
            new string[] {"7","E","0807","671","9","134","501"},
            new string[] {"7","E","0907","675","11","230","503"},
            new string[] {"7","E","0908","771","11","134","504"},
            new string[] {"7","E","1008","775","12","230","505"},
            new string[] {"7","E","1009","871","12","134","506"},
            new string[] {"7","E","1210","975","14","230","507"},
            new string[] {"7","E","1211","1071","14","134","508"},
            new string[] {"7","E","12XM","1102","17","230","509"},
            new string[] {"7","E","14XM","1302","19","230","510"},
            new string[] {"7","E","16XM","1502","20","230","511"},
            new string[] {"7","E","20XM","1902","22","230","512"},
            new string[] {"4","F","27","2715","14","0","560"},
            new string[] {"4","F","30","3015","15","0","561"}};


        //     COL. 0: Porto, 	COL. 1: Descrizione
        static readonly string[][] DatiSped = new string[][] {
            new string[] { "ARRIVO", 	"FRANCO DESTINO CON ADD. IN FATT."},
            new string[] { "ARRIVO0", "FRANCO DESTINO"},
            new string[] {"ARRIVOCL", "FRANCO DESTINO SDOGANATO"},
            new string[] {"BELOW", 	  "SEE BELOW"},
            new string[] {"CFR", 	    "CFR"},
            new string[] {"DEST", 	  "FRANCO DESTINO CON ADD. IN FATT."},
            new string[] {"DEST3", 	  "FRANCO DEST. ADD. FATT. NON SDOG"},
            new string[] {"GOTERB", 	"FREE GOTEBORG TERMINAL"},
            new string[] {"HELSINBO", 	"FREE HELSINBORG TERMINAL"},
            new string[] {"MALMOE1",  "FREE MALMOE TERMINAL"},
            new string[] {"MALMOE2",  "FREE MALMOE TERMINAL + TR. CONTR"},
            new string[] {"NON SDOG", "FRANCO DESTINO NON SDOGANATO"},
            new string[] {"PARTENZA", "EX WORKS ®2020 ICC"},
            new string[] {"CPT", 	    "CPT - Carriage Paid To"},
            new string[] {"EXWORKS",  "EXW RESCALDINA ( MI ), ITALY as per Incoterms ®2020 ICC"},
            new string[] {"BUCCINAS", "FCA BUCCINASCO"},
            new string[] {"DES", 	    "DELIVERED EX SHIP -PORT NORFOLK"},
            new string[] {"FCA", 	    "FCA RESCALDINA (MI), ITALY as per Incoterms ®2020 ICC"},
            new string[] {"DDP", 	    "DDP to delivery address agreed (see above) as per Incoterms ®2020 ICC"},
            new string[] {"DDP MAIN", "DDP MAINBURG"},
            new string[] {"DAP JONK", "DAP JONKOPING, SWEDEN"},
            new string[] {"PROVA", "PROVA"},
            new string[] {"DAP", 	    "DAP to  delivery address agreed (see above) as per Incoterms®2020 ICC"},
            new string[] {"DDP1", 	  "DDP to deliv. address agreed(see above)as per Incoterms®2020 ICC+Transport Cost Charge"},
            new string[] {"DDP CLEA", "DDP to delivery address agreed ( see above ) as per Incoterms ®2020 ICC"},
            new string[] {"DAP GOTE", "DAP  GOTHENBURG as per Incoterms®2020 ICC"},
            new string[] {"DDP CLE1", "DDP Cleared to delivery address agreed ( see above ) as per Incoterms ®2020 ICC + trans.charge on invoice"},
            new string[] {"FOB", 	    "FOB"}
        };

        //*********************************************************************
        public cDB()
        {
            // The connection is created by ConnectDB once the database file is there, and stays
            // closed until ConnectDB succeeds. Every query method depends on it being open.
        }
        //*********************************************************************
        public string ConnectDB(string Path_DB, string Password = "")
        {
            // The result is "OK" once the connection is open. On any failure it is "KO", a CR-LF
            // and the error description, and no exception reaches the caller.
            try
            {
                // The path goes into the Jet 4.0 connection string exactly as given.
                string strConn = "provider=Microsoft.Jet.OLEDB.4.0;"
                    + "Data Source=" + Path_DB + ";";
                // The password clause is added only for a non-empty Password, so the default
                // argument yields a connection string with no password part.
                if (Password != "") strConn += "Jet OLEDB:Database Password=" + Password + ";";

                // A missing file fails here as Jet's Open would (no OleDb object is made without
                // it: Mono's OleDb classes throw even from their finalizers).
                if (!System.IO.File.Exists(Path_DB)) throw new System.IO.FileNotFoundException(Path_DB);
                // ADO.NET lets ConnectionString change only while the connection is closed.
                // Pointing this same object at another file therefore needs CloseConnection first;
                // otherwise the assignment throws and the result is "KO".
                if (conn == null) conn = new OleDbConnection();
                conn.ConnectionString = strConn;
                // Open is attempted only when the connection is not already open.
                if (conn.State != ConnectionState.Open) conn.Open();

                return "OK";
            }
            catch (Exception ex)
            {
                // Any failure, from the file check or from Open, is folded into this returned
                // text.
                return "KO" + "\r\n" + Information.Err().Description;
            }
        }
        //*********************************************************************
        public void CloseConnection()
        {
            // Only closes the connection. The object stays in conn, so a later ConnectDB reuses it
            // with a new connection string.
            if (conn.State == ConnectionState.Open) conn.Close();
        }
        //*********************************************************************
        public string ExecuteQuery(string SQL)
        {
            try
            {
                // The SQL text runs as passed, with no parameters, on the shared connection, which
                // must already be open.
                OleDbCommand cmd = new OleDbCommand(SQL, conn);
                cmd.ExecuteNonQuery();
                // "OK" is returned however many rows the statement affects, including none.
                return "OK";
            }
            catch (Exception ex)
            {
                // A failed statement gives the same "KO" plus CR-LF plus description shape as
                // ConnectDB.
                return "KO" + "\r\n" + Information.Err().Description;
            }
        }
        //****************************************************************
        public string[][] ReadFromDB(string SQL)
        {
            try
            {
                
                // Matrice stays null when the query returns no rows. A null result therefore means
                // no rows, no connection, or an error, and callers cannot tell these apart.
                string[][] Matrice = null;
                int i = 0;

                // This returns before any command is built when ConnectDB has never created the
                // connection.
                if (conn == null) return null;   // never connected: the database can't be read
                OleDbCommand cmd = new OleDbCommand(SQL, conn);
                OleDbDataReader dr;

                using (dr = cmd.ExecuteReader())
                while (dr.Read())
                {
                    // Each new row makes the outer array one slot longer, keeping the rows already
                    // read. For example, a query that yields 3 rows of 2 columns ends as a 3 by 2
                    // array, grown through lengths 1, 2 and 3.
                    Matrice = (string[][])Utils.CopyArray(Matrice, new string[(i + 1)][]);
                    for (int j = 0; j <= (dr.FieldCount - 1); j++)
                    {
                        // The inner row grows one column at a time the same way and ends with
                        // FieldCount entries, so every row has the same width.
                        Matrice[i] = (string[])Utils.CopyArray(Matrice[i], new string[(j + 1)]);
                        // Database nulls become "", so every cell of a returned row is a non-null
                        // string. A NULL in the second column of a row reads back as "" at index
                        // 1.
                        Matrice[i][j] = dr.IsDBNull(j) ? "" : Conversions.ToString(dr[j]);
                    }
                    // i counts the rows read so far and gives the index for the next row.
                    i++;
                }

                dr.Close(); 

                return Matrice;
            }
            catch (Exception ex)
            {
                // Any error while executing or reading, such as invalid SQL, gives null, the same
                // as an empty result.
                return null;
            }
            
        }        //****************************************************************

        public bool ExistInDB(string SQL)
        {           
            try
            {
                // The answer is true only when the query returns at least one row.
                bool ok = false;
                OleDbCommand cmd = new OleDbCommand(SQL, conn);
                OleDbDataReader dr;

                dr = cmd.ExecuteReader(); 

                // Only the first row is checked, and only for whether it exists; none of its
                // values are read.
                if (dr.Read())
                {
                    ok = true;
                }
                dr.Close(); 

                return ok;
            }
            catch (Exception ex)
            {
                // An error also gives false, so "no rows" and "query failed" look the same to the
                // caller.
                return false; 
            }     
        }        //**************************************************************** 

        //*************************************************************************
        public string TornaID_SerieInGeometria()
        {
            // Returns "" when no SERIE row matches.
            string tornato = "";
            // cerca nella Geometria la riga che ha come tipo "serie" con il paramentro dato
            string[] riga = Geometria.Where(r => r[COL_TIPO] == "SERIE" && r[COL_TO_PLT] == ModInterfaccia.dataInp.Serie.ToString()).FirstOrDefault();
            // The match is on the string form of ModInterfaccia.dataInp.Serie against TO_PLT, and
            // the Geometria ID is returned. For example, a Serie whose text is "12" finds the row
            // with PARAMETRO "E" and returns "7", and "0" returns "0".
            if (riga != null) tornato = riga[0];
            return tornato;
        }
        //*************************************************************************
        public string TornaID_DaTipoEToPLT(string tipo, int toPLT)
        {
            // Returns "" when the type has no row with this TO_PLT.
            string tornato = "";
            // cerca nella Geometria la riga che ha come tipo il parametro dato
            string[] riga = Geometria.Where(r => r[COL_TIPO] == tipo && r[COL_TO_PLT] == toPLT.ToString()).FirstOrDefault();
            // The first match in table order wins. ("PASSO", 11) returns "20". ("MODELLO", 999)
            // returns "100", the first of many MODELLO rows sharing 999. ("FORMA_PERNO", 999)
            // returns "298".
            if (riga != null) tornato = riga[0];
            return tornato;
        }
        //*************************************************************************
        public string[] TornaRigaGeoAletta(string serie, string modello)
        {
            // Both values must match exactly, or the result is null. ("E", "1008") returns the row
            // with H_ALETTA "775" and ID_MODINCROCI "505". ("B", "07") returns the row with "705"
            // and "104". The returned array is the table's own row, not a copy.
            return GeoAletta.Where(r => (r[COLGA_SERIE] == serie && r[COLGA_MODELLO] == modello)).FirstOrDefault();
        }

        //*************************************************************************
        public List<string[]> TornaListaPerTipo(string tipo)
        {
            // Gives every row of one TIPO, sorted by the number in ORDINE, or an empty list for an
            // unknown type. OrderBy is stable, so tied ORDINE values keep table order: for
            // MODELLO, IDs 104, 550 and 565 all have ORDINE 6 and come in that order. For
            // FORMA_PERNO, "-" (ORDINE 0) comes first, then A, then B. The list holds the table's
            // own row arrays, not copies.
            return Geometria.Where(r => r[COL_TIPO] == tipo).OrderBy(r => Conversions.ToInteger(r[COL_ORDINE])).ToList();
        }
        //*************************************************************************
        public int TornoModelloFissato()
        {
            int tornato = 0;

            // The Serie of the current input is turned into a Geometria SERIE ID, which is the
            // value stored in COLGA_ID.
            string idSerie = TornaID_SerieInGeometria();
            // The sign of the height is dropped, so -705 and 705 find the same row.
            double altezza = Math.Abs(ModInterfaccia.dataInp.AltezzaEsterna);

            // cerca in GeoAlette la riga in corrispondenza di altezza e serie
            string[] riga = GeoAletta.Where(r => (r[COLGA_ID] == idSerie && Conversions.ToDouble(r[COLGA_H_ALETTA]) == altezza)).FirstOrDefault();
            
            if (riga != null)
            {
                // A series id and a height must both match exactly, with the height compared as a
                // number. For example, a Serie of "10" gives ID "6", and a height of -705 becomes
                // 705, which finds row "6","A","07","705" and returns 7. An unknown Serie gives ID
                // "", which matches no row, so the result is 0.
                tornato = Conversions.ToInteger(riga[COLGA_TO_PLT]);
            }

            // 0 also comes back when the height matches no row of that series.
            return tornato;
        }
        //*************************************************************************
        public int TornoTaglio_SerieE()
        {
            int tornato = 0;
            // The absolute height is compared with H_ALETTA as a number, the same way
            // TornoModelloFissato does.
            double AltU1 = Math.Abs(ModInterfaccia.dataInp.AltezzaEsterna);
            string SerieX = TornaID_SerieInGeometria();
            // cerca in GeoAlette la riga in corrispondenza di altezza e serie
            string[] riga = GeoAletta.Where(r => (r[COLGA_SERIE] == "E" && Conversions.ToDouble(r[COLGA_H_ALETTA]) == AltU1)).FirstOrDefault();

            // Only E rows are searched, whatever the current Serie is. A height of 575 returns
            // 230, 671 returns 134, and a height not listed under E returns 0.
            if (riga != null) tornato = Conversions.ToInteger(riga[COLGA_TAGLIOALETTAE]);
            return tornato;
        }
        //*************************************************************************
        public string[] TornaDatiSped(string strResa)
        {        
            // The input is trimmed at both ends, then matched exactly and case-sensitively against
            // the key. " CFR " finds "CFR", but "cfr" finds nothing. Inner spaces stay, so "DDP
            // MAIN" matches only with its single space, and "DES" does not match "DEST". The
            // result is null when no key matches; otherwise it is the table's own row.
            return DatiSped.Where(r => r[COLDS_PORTO] == Strings.Trim(strResa)).FirstOrDefault();
        }
        //*************************************************************************
        public string TornaDescrizioneSped(string strResa)
        {
            string tornato = "";
            string[] riga = TornaDatiSped(strResa);
            // The description becomes "" when the key is unknown, so a caller never gets null from
            // this method.
            if(riga!=null)  tornato = riga[COLDS_DESCRIZIONE];
            return tornato;
        }
    }
}
