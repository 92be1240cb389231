/*
 * Holds numeric help topic ids for the application's dialogs as integer constants. Several dialogs
 * use their own ids, such as 560, 650, 660 and 670.
 */
namespace Evdania.Kostra.AlvoRio.Common
{
    public class HelpIds
    {
        public const int Hauptdialog = 200;
        public const int EintellungenDialog = 500;
        public const int ProblemberichtDialog = 560;
        public const int ModellregenDialog = 700;
        public const int RegenstatsitikDialog = 600;
        public const int RegenDIN1986Dialog = 650;
        public const int SRIDialog = 660;
        public const int MassenexportDialog = 670;
        public const int GrundwerteDialog = 610;
        public const int BerichtsDialog = 1000;

    }
}
