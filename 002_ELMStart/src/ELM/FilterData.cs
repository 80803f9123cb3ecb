/*
 * Carries one run's selections as settable properties: Do_ switches per area, the dates and year,
 * the Qst_ month and per-canton switches, shared note, test and offline flags, a message ID, and
 * the chosen persons. The only logic is OnlyWageStatement, which reports whether wage statements
 * are the sole area selected.
 */
using ELMStart.DataProcessing;
using System;

namespace ELMStart.ELM
{
    public class FilterData
    {
        /// <summary>
        /// A public field, created empty in the constructor, so it is non-null unless a caller
        /// replaces it.
        /// </summary>
        public PersonList PersList;

        public FilterData()
        {
            PersList = new PersonList();
        }

        public Boolean Do_AHV_EMA { get; set; }//1

        public DateTime ValidFrom { get; set; }//1
        public DateTime MessageTo { get; set; }//1       
        public Boolean Do_AHV { get; set; }//1
        public Boolean Do_FAK { get; set; }//1
        public Boolean Do_KTG { get; set; }//1
        public Boolean Do_UVG { get; set; }//1
        public Boolean Do_UVGZ { get; set; }//1
        public Boolean Do_WageStmt { get; set; }//1
        public Boolean Do_LSE { get; set; }//2
        public int Year { get; set; } //1

        public Boolean Do_QST { get; set; }//1
        public DateTime Qst_Month { get; set; }//1
        /// <summary>
        /// Stored beside the 26 per-canton flags; nothing here keeps the two consistent.
        /// </summary>
        public Boolean Qst_AllCantons { get; set; }//1
        public Boolean Qst_Kt_AG { get; set; }//1
        public Boolean Qst_Kt_AI { get; set; }//1
        public Boolean Qst_Kt_AR { get; set; }//1
        public Boolean Qst_Kt_BE { get; set; }//1
        public Boolean Qst_Kt_BL { get; set; }//1
        public Boolean Qst_Kt_BS { get; set; }//1
        public Boolean Qst_Kt_FR { get; set; }//1
        public Boolean Qst_Kt_GE { get; set; }//1
        public Boolean Qst_Kt_GL { get; set; }//1
        public Boolean Qst_Kt_GR { get; set; }//1
        public Boolean Qst_Kt_JU { get; set; }//1
        public Boolean Qst_Kt_LU { get; set; }//1
        public Boolean Qst_Kt_NE { get; set; }//1
        public Boolean Qst_Kt_NW { get; set; }//1
        public Boolean Qst_Kt_OW { get; set; }//1
        public Boolean Qst_Kt_SG { get; set; }//1
        public Boolean Qst_Kt_SH { get; set; }//1
        public Boolean Qst_Kt_SO { get; set; }//1
        public Boolean Qst_Kt_SZ { get; set; }//1
        public Boolean Qst_Kt_TG { get; set; }//1
        public Boolean Qst_Kt_TI { get; set; }//1
        public Boolean Qst_Kt_UR { get; set; }//1
        public Boolean Qst_Kt_VS { get; set; }//1
        public Boolean Qst_Kt_VD { get; set; }//1
        public Boolean Qst_Kt_ZG { get; set; }//1
        public Boolean Qst_Kt_ZH { get; set; }//1

        public string CommonNote { get; set; }//1
        public Boolean CommonIsTest { get; set; }//1
        public Boolean CommonIsOffline { get; set; }

        public string MessageID { get; set; } //2

        /// <summary>
        /// Do_AHV_EMA and Do_QST are not checked, so Do_WageStmt and Do_QST both true, with the
        /// other areas false, still gives true.
        /// </summary>
        public Boolean OnlyWageStatement()
        {
            if (Do_WageStmt && !Do_AHV && !Do_FAK && !Do_KTG && !Do_UVG && !Do_UVGZ && !Do_LSE) { return true; }
            else { return false; }
        }
    }
}
