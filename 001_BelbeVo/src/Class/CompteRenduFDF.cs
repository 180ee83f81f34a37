/*
 * Describes a report payload and its note entries as string-only objects. CompteRenduFDFAPIData
 * holds the header fields and an array of CFdfNote lines. Both types come with default values, so
 * an object built without arguments is already filled in, while their constructors overwrite
 * fields from positional arguments.
 */
namespace BelbeVo.Class
{
    public class CompteRenduFDF
    {

        public class CompteRenduFDFAPIData
        {

            /// <summary>
            /// These defaults hold only until the constructor runs; it assigns every header field,
            /// so they matter only when an instance is built some other way.
            /// </summary>
            public string iFdfRefCliOrig { get; set; } = "1218";
            public string zFdfType { get; set; } = "Vente";
            public string zFdfSoft { get; set; } = "STOCK";
            public string iFdfRefCli { get; set; } = "1436";
            public string dFdfDate { get; set; } = "01/01/2019";
            public string iFdfTemps { get; set; } = "";
            public string zFdfModeTransport { get; set; } = "";
            public string zFdfTexteConfirmation { get; set; } = "";
            public string iFdfRefPro { get; set; } = "1142";
            public string zFdfDiversMontant { get; set; } = "";
            public string zFdfDiversLibelle { get; set; } = "";
            public string iFdfDiversNbPax { get; set; } = "";
            /// <summary>
            /// By default the array holds a single CFdfNote that carries that type's own defaults.
            /// </summary>
            public CFdfNote[] FdfNotes { get; set; } = new[]
            {
                new CFdfNote()
            };
            /// <summary>
            /// The parameter names differ from the properties they fill: zSoftware goes to
            /// zFdfSoft, iCpt to iFdfRefCli and izRefPro to iFdfRefPro, so callers must pass the
            /// values in this exact order.
            /// </summary>
            public CompteRenduFDFAPIData(string iFdfRefCliOrig, string zFdfType, string zSoftware, string iCpt, string dDate, string iTemp,
            string zModeTr, string zTexte, string izRefPro, string zMonntDivers, string zLibDivers, string iNbPax, CFdfNote[] Notes)
            {
                this.iFdfRefCliOrig = iFdfRefCliOrig;
                this.zFdfType = zFdfType;
                this.zFdfSoft = zSoftware;
                this.iFdfRefCli = iCpt;
                this.dFdfDate = dDate;
                this.iFdfTemps = iTemp;
                this.zFdfModeTransport = zModeTr;
                this.zFdfTexteConfirmation = zTexte;
                this.iFdfRefPro = izRefPro;
                this.zFdfDiversMontant = zMonntDivers;
                this.zFdfDiversLibelle = zLibDivers;
                this.iFdfDiversNbPax = iNbPax;
                // The array is stored as given, without a copy, so a null argument replaces the
                // one-note default with null.
                FdfNotes = Notes;
            }

        }
        /// <summary>
        /// One note line inside the payload's FdfNotes array.
        /// </summary>
        public class CFdfNote
        {
            public string iFdfRefPro { get; set; } = "1142";
            public string iFdfNbRepas { get; set; } = "1";
            public string zFdfCode { get; set; } = "3";
            public string zFdfDate { get; set; } = "01/01/2018";
            public string zFdfTicket { get; set; } = "1";
            public string zFdfDiversMontant { get; set; } = "0";
            public string zFdfDiversLibelle { get; set; } = "Repas contracte";
            public string iFdfDiversNbPax { get; set; } = "0";
            /// <summary>
            /// Leaves every property at its default value.
            /// </summary>
            public CFdfNote()
            {
            }
            /// <summary>
            /// Takes seven values; iFdfRefPro is not among them, so it keeps its default.
            /// </summary>
            public CFdfNote(
            string zFdfCode, string zFdfDate, string zFdfTicket,
            string zFdfDiversMontant, string zFdfDiversLibelle, string iFdfDiversNbPax, string iFdfNbRepas)
            {
                this.zFdfCode = zFdfCode;
                this.zFdfDate = zFdfDate;
                this.zFdfTicket = zFdfTicket;
                this.zFdfDiversMontant = zFdfDiversMontant;
                this.zFdfDiversLibelle = zFdfDiversLibelle;
                this.iFdfDiversNbPax = iFdfDiversNbPax;
                this.iFdfNbRepas = iFdfNbRepas;
            }
        }



    }
}
