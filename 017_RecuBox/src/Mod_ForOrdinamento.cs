/*
 * Reorders the rows of two parallel result tables, one numeric and one text, by the value in one
 * chosen column. Ordina picks one of three builders: CreaOrdine for text keys, or
 * CreaOrdine_crescente and CreaOrdine_decrescente for numeric keys. Each builder returns an array
 * of VALORIORDINATI whose Indice fields list source row numbers in sorted order. Ordina then
 * snapshots both tables into buffers, writes the rows back in that order and caps the reported
 * count of useful rows. Every method catches its own exceptions and shows the error text in a
 * message box instead of letting them propagate.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace RecuBox
{
    internal sealed class Mod_ForOrdinamento
    {

        /// <summary>
    /// crea la lista indici dove il valore e' ordinato in maniera decrescente.
    /// </summary>
        public static VALORIORDINATI[] CreaOrdine_decrescente(double[,] dOut, int IndiceCampo, int NumRis)
        {
            // Builds the order by insertion sort. Each row from 0 to NumRis-1 is placed before the
            // first already-sorted entry it is greater than or equal to, so the result runs from
            // largest to smallest, and among equal values later rows come first. For example,
            // values 3, 5, 4 in rows 0, 1, 2 give the Indice order 1, 2, 0. When NumRis is zero or
            // negative, no row is visited and null is returned.
            try
            {
                VALORIORDINATI[] ValoriOrdinati = null;

                for (int i = 0; i <= NumRis - 1; i++)
                {
                    double Valore = dOut[i, IndiceCampo];

                    // la prima volta
                    if (ValoriOrdinati == null)
                    {
                        Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                        // Utils.CopyArray works like ReDim Preserve, so from a null list it simply
                        // yields the new one-slot array, which is then filled with row i.
                        ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[1]);
                        ValoriOrdinati[0].Indice = i;
                        ValoriOrdinati[0].Valore = Valore;
                    }
                    else
                    {
                        bool AggiuntoValore = false;


                        // scorro la lista dei elementi ordinati gia inseriti.
                        int bound = Information.UBound((Array)ValoriOrdinati, 1);
                        // Scans from the front. Because the list is kept descending, the first hit
                        // is the right insertion point, and using >= rather than > puts a new
                        // value ahead of equal ones already present.
                        for (int j = 0; j <= bound; j++)
                        {
                            if (Valore >= ValoriOrdinati[j].Valore)
                            {
                                Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                                // Grows the list by one slot. copyArray still references the old
                                // array, which the loop below reads while it rewrites every slot
                                // of the new one.
                                ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);

                                int limit = Information.UBound((Array)ValoriOrdinati, 1);
                                // Rebuilds all slots: those before j keep their entries, slot j
                                // takes row i, and those after j take the old entry one position
                                // earlier. The length goes from n to n+1 and nothing is lost.
                                for (int k = 0; k <= limit; k++)
                                {
                                    if (k < j)
                                    {
                                        // gli elementi prima non cambiano
                                        ValoriOrdinati[k].Indice = copyArray[k].Indice;
                                        ValoriOrdinati[k].Valore = copyArray[k].Valore;
                                    }
                                    if (k == j)
                                    {
                                        // inserisco a questa posizione
                                        ValoriOrdinati[k].Indice = i;
                                        ValoriOrdinati[k].Valore = Valore;
                                    }
                                    if (k > j)
                                    {
                                        // e trasferisco gli elementi dopo
                                        ValoriOrdinati[k].Indice = copyArray[k - 1].Indice;
                                        ValoriOrdinati[k].Valore = copyArray[k - 1].Valore;
                                    }
                                }


                                AggiuntoValore = true;
                                // Stops after one insertion. Without the break, the same row would
                                // be inserted again at j+1, because the entry shifted there still
                                // satisfies the comparison.
                                break;
                            }
                        }

                        // Reached only when the value is smaller than every entry, so the row is
                        // appended in the new last slot.
                        if (!AggiuntoValore)
                        {
                            // quindi non lo posso inserire se non ho verificato la disuguaglian)
                            Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                            ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);

                            // inserisco il record corrente come unco ultimo!
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].Indice = i;
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].Valore = Valore;

                        }


                    }

                }


                return ValoriOrdinati;
            }
            catch (Exception ex)
            {
                // SetProjectError loads the exception into the VB Err object so that
                // Err().Description can supply the message text. The error is then cleared and
                // null is returned in place of an order.
                ProjectData.SetProjectError(ex);
                Exception ex1 = ex;
                Interaction.MsgBox((object)Information.Err().Description, MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
                return null;
            }
        }





        public static VALORIORDINATI[] CreaOrdine_crescente(double[,] dOut, int IndiceCampo, int NumRis)
        {
            // Uses the same insertion sort as CreaOrdine_decrescente with the comparison reversed.
            // A row goes before the first entry it is less than or equal to, which gives
            // smallest-first order with later rows ahead of equal earlier ones. Values 3, 5, 4 in
            // rows 0, 1, 2 give the Indice order 0, 2, 1.
            try
            {
                VALORIORDINATI[] ValoriOrdinati = null;

                // primo ciclo scorro ogni riga
                for (int i = 0; i <= NumRis - 1; i++)
                {
                    double Valore = dOut[i, IndiceCampo];

                    // la prima volta
                    if (ValoriOrdinati == null)
                    {
                        Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                        ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[1]);
                        ValoriOrdinati[0].Indice = i;
                        ValoriOrdinati[0].Valore = Valore;
                    }
                    else
                    {
                        bool AggiuntoValore = false;


                        // scorro la lista dei elementi ordinati gia inseriti.
                        int bound = Information.UBound((Array)ValoriOrdinati, 1);
                        for (int j = 0; j <= bound; j++)
                        {
                            if (Valore <= ValoriOrdinati[j].Valore)
                            {
                                Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                                // The old array stays reachable through copyArray while the grown
                                // copy is rewritten below.
                                ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);


                                int limit = Information.UBound((Array)ValoriOrdinati, 1);
                                for (int k = 0; k <= limit; k++)
                                {
                                    if (k < j)
                                    {
                                        // gli elementi prima non cambiano
                                        ValoriOrdinati[k].Indice = copyArray[k].Indice;
                                        ValoriOrdinati[k].Valore = copyArray[k].Valore;
                                    }
                                    if (k == j)
                                    {
                                        // inserisco a questa posizione
                                        ValoriOrdinati[k].Indice = i;
                                        ValoriOrdinati[k].Valore = Valore;
                                    }
                                    if (k > j)
                                    {
                                        // e trasferisco gli elementi dopo
                                        ValoriOrdinati[k].Indice = copyArray[k - 1].Indice;
                                        ValoriOrdinati[k].Valore = copyArray[k - 1].Valore;
                                    }
                                }


                                AggiuntoValore = true;
                                break;
                            }
                        }

                        // The value is larger than every entry, so it belongs at the end of the
                        // ascending list.
                        if (!AggiuntoValore)
                        {
                            // quindi non lo posso inserire se non ho verificato la disuguaglian)
                            Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                            ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);

                            // inserisco il record corrente come unco ultimo!
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].Indice = i;
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].Valore = Valore;

                        }
                    }

                }


                return ValoriOrdinati;
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex1 = ex;
                // Shows the error text, clears the Err state and hands back null instead of a
                // partial order.
                Interaction.MsgBox((object)Information.Err().Description, MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
                return null;
            }
        }

        /// <summary>
        /// Ascending insertion sort on a text column. It stores keys in ValoreStr and leaves Valore
        /// at its default. With TextCompare false, CompareString compares in binary (ordinal) mode,
        /// so case matters: for example, "Z" sorts before "a".
        /// </summary>
        private static VALORIORDINATI[] CreaOrdine(string[,] sOut, int IndiceCampo, int NumRis)
        {

            // in questo caso non esiste ordinamento decrescente
            // servono le stringhe la funzione CompareString lo comprende

            try
            {

                VALORIORDINATI[] ValoriOrdinati = null;

                for (int i = 0; i <= NumRis - 1; i++)
                {
                    string Valore = sOut[i, IndiceCampo];

                    // la prima volta
                    if (ValoriOrdinati == null)
                    {


                        Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                        ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[1]);

                        ValoriOrdinati[0].Indice = i;
                        ValoriOrdinati[0].ValoreStr = Valore;
                    }
                    else
                    {


                        bool AggiuntoValore = false;


                        // scorro la lista dei elementi ordinati gia inseriti.
                        int bound = Information.UBound((Array)ValoriOrdinati, 1);
                        for (int j = 0; j <= bound; j++)
                        {
                            // A result of zero or less means Valore sorts at or before the entry,
                            // so ties again put the later row first.
                            if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(Valore, ValoriOrdinati[j].ValoreStr, false) <= 0)
                            {

                                Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                                // Grows the list by one slot, keeping the old entries readable
                                // through copyArray during the shift below.
                                ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);

                                int limit = Information.UBound((Array)ValoriOrdinati, 1);
                                for (int k = 0; k <= limit; k++)
                                {
                                    if (k < j)
                                    {
                                        // gli elementi prima non cambiano
                                        ValoriOrdinati[k].Indice = copyArray[k].Indice;
                                        ValoriOrdinati[k].ValoreStr = copyArray[k].ValoreStr;
                                    }
                                    if (k == j)
                                    {
                                        // inserisco a questa posizione
                                        ValoriOrdinati[k].Indice = i;
                                        ValoriOrdinati[k].ValoreStr = Valore;
                                    }
                                    if (k > j)
                                    {
                                        // e trasferisco gli elementi dopo
                                        ValoriOrdinati[k].Indice = copyArray[k - 1].Indice;
                                        ValoriOrdinati[k].ValoreStr = copyArray[k - 1].ValoreStr;
                                    }
                                }


                                AggiuntoValore = true;
                                break;
                            }
                        }

                        if (!AggiuntoValore)
                        {

                            Mod_ForOrdinamento.VALORIORDINATI[] copyArray = ValoriOrdinati;
                            // quindi non lo posso inserire se non ho verificato la disuguaglianza
                            ValoriOrdinati = (VALORIORDINATI[])Microsoft.VisualBasic.CompilerServices.Utils.CopyArray((Array)copyArray, new VALORIORDINATI[Information.UBound((Array)ValoriOrdinati, 1) + 1 + 1]);

                            // inserisco il record corrente come unco ultimo!
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].Indice = i;
                            ValoriOrdinati[Information.UBound((Array)ValoriOrdinati, 1)].ValoreStr = Valore;

                        }

                    }



                }



                return ValoriOrdinati;

            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception ex1 = ex;
                Interaction.MsgBox((object)Information.Err().Description, MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
                return null;
            }
        }



        /// <summary>
        /// Sorts both tables in place by column IndiceCampo over the first NumRis rows, and reports
        /// in RisultatiUtili how many rows the caller should use. CampoDaOrdinareStringa selects
        /// text keys. For numeric keys, the order is ascending when IndiceCampo equals TipoRicerca
        /// and descending otherwise. Both arrays are passed by ref and are overwritten row by row.
        /// </summary>
        public static void Ordina(int TipoRicerca, ref double[,] dOut, ref string[,] sOut, int IndiceCampo, int NumRis, ref int RisultatiUtili, bool CampoDaOrdinareStringa = false)
        {
            try
            {

                // Column counts are fixed: rows are copied over columns 0 to 100 of dOut and 0 to
                // 9 of sOut. Both arrays therefore need at least 101 and 10 columns, or the copy
                // throws into the catch block.
                const int NumeroColonneDouble_OJ = 100;
                const int NumeroColonneStringhe_coppiette = 9;

                VALORIORDINATI[] ValoriOrdinati = null;


                // Defaults to all rows and changes only when the rewrite loop below is cut short.
                RisultatiUtili = NumRis;


                // ordino semplicemente i valori di out

                if (CampoDaOrdinareStringa)
                {
                    ValoriOrdinati = CreaOrdine(sOut, IndiceCampo, NumRis);
                }
                else
                {
                    // qui si hanno a disposizione gli indici. Quindi posso ordinare crescentemente o decrescentemente a seconda dei casi
                    // se devo confrontare il campo che sta nell'indice della testa cil voglio crescente
                    if (IndiceCampo == TipoRicerca)
                        ValoriOrdinati = CreaOrdine_crescente(dOut, IndiceCampo, NumRis);
                    else
                        // ugualmente se cerco cmq con qualcosa di decrescente
                        ValoriOrdinati = CreaOrdine_decrescente(dOut, IndiceCampo, NumRis);
                }




                // Snapshots the rows first because the rewrite writes into dOut and sOut while
                // reading rows by their original index. Reading straight from dOut would pick up
                // rows that had already been overwritten.
                double[,] dBuffer = new double[(NumRis - 1) + 1, NumeroColonneDouble_OJ + 1];
                for (int i = 0; i <= NumRis - 1; i++)
                {
                    for (int k = 0; k <= NumeroColonneDouble_OJ; k++)
                        dBuffer[i, k] = dOut[i, k];
                }

                string[,] sBuffer = new string[(NumRis - 1) + 1, NumeroColonneStringhe_coppiette + 1];
                for (int i = 0; i <= NumRis - 1; i++)
                {
                    for (int k = 0; k <= NumeroColonneStringhe_coppiette; k++)
                        sBuffer[i, k] = sOut[i, k];
                }




                // riordino secondo la tabella
                int bound = Information.UBound((Array)ValoriOrdinati, 1);
                

                // Output row i becomes source row ValoriOrdinati[i].Indice. For example, an order
                // of 1, 2, 0 moves original row 1 to the top and row 0 to the bottom.
                for (int i = 0; i <= bound; i++)
                {
                    for (int k = 0; k <= NumeroColonneDouble_OJ; k++)
                        dOut[i, k] = dBuffer[ValoriOrdinati[i].Indice, k];
                    for (int k = 0; k <= NumeroColonneStringhe_coppiette; k++)
                        sOut[i, k] = sBuffer[ValoriOrdinati[i].Indice, k];


                    // Caps the rewrite. When i reaches 100, that row is still written,
                    // RisultatiUtili is set to 100 and the loop ends, so rows after index 100 keep
                    // their previous contents.
                    if (i > 99)
                    {
                        RisultatiUtili = i;
                        break;
                    }
                }


            }
            catch (Exception ex)
            {
                // Any exception ends here with a message box. Rows already rewritten stay
                // rewritten, and RisultatiUtili keeps whatever value it held at that point.
                ProjectData.SetProjectError(ex);
                Exception ex1 = ex;
                Interaction.MsgBox((object)Information.Err().Description, MsgBoxStyle.OkOnly);

                ProjectData.ClearProjectError();
            }
        }


        /// <summary>
        /// One sort entry. Indice is the source row number in dOut or sOut. The numeric builders
        /// fill Valore and the text builder fills ValoreStr, leaving the other at its default.
        /// </summary>
        public struct VALORIORDINATI
        {
            public int Indice;
            public double Valore;
            public string ValoreStr;
        }


    }
}
