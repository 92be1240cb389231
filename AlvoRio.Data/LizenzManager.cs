/*
 * Keeps the program's license state in one lazily created shared object. The first access to
 * Instance runs Init, which finds the license file under the common application data folder and
 * loads it into a LizenzDateiKd. If a pointer file exists, Init follows it; otherwise it copies a
 * default file from the startup folder. The ValidateLicence overloads then check the loaded file
 * and set the demo, expiry, element-limit and school flags that the properties expose; until then
 * IsDemo stays true. In demo mode the external license assistant can be started, either blocking
 * or with an exit callback, and an exit code of 0 triggers a fresh Init and Validate. QuitLicence,
 * Dispose and the finalizer release occupied license seats through the license file object.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evdania.Kostra.Common;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Reflection;
using System.Windows;

namespace AlvoRio.Data
{
    public sealed class LizenzManager : IDisposable
    {
        /// <summary>
        /// The one shared object, created on the first Instance access while lockObject is held.
        /// </summary>
        private static LizenzManager instance = null;
        private static readonly object lockObject = new object();
        /// <summary>
        /// This is public, static and writable, so any caller can change the threshold used by
        /// IsDemoLimitExceeded. With the default of 80, counts of 81 and above exceed it.
        /// </summary>
        public static int DEMOLIMIT = 80;

        /// <summary>
        /// This is null after Init fails or after Dispose. Validate then falls back to demo, and
        /// ShowLizenzViewer and QuitLicence do nothing.
        /// </summary>
        private LizenzDatei m_LicFile;
        private bool m_bIsDemoExpired;
        private bool m_bIsSchullizenz;
        private bool m_bIsPrueflizenz;
        private bool m_bIsDebug;
        private bool m_bIs2D;
        private bool m_bIsCountLimited;
        /// <summary>
        /// Validate fills this with int.TryParse from the license value. It stays 0 when that value
        /// is missing or not a number, and in that case IsCountLimited is not set.
        /// </summary>
        private int m_iElementLimit;
        private bool m_bIsLangzeit;
        private bool m_bIsGipsAdv;
        private bool m_bIsGipsOldLic;
        private bool m_bIsGipsOi;
        private bool m_bIsBerechnungsLizenz;
        public const int DEMOLIMITHOEHENMODELL = 1500;
        private const string m_strLizenzAssiName = "EvdaniaLizenzAssistent.exe";
        public const string RECHNERLIZENZMODUL = "G1000";

        #region private members

        private string m_strLicFileName;
        private string m_strFirma;
        private string m_strProgram;
        private static Version m_version;
        private string m_strKunde;

        /// <summary>
        /// Stored by StartAssistent(EventHandler) and raised from Process_Exited once the assistant
        /// process ends.
        /// </summary>
        private EventHandler evtExit;

        #endregion private members

        #region public properties

        /// <summary>
        /// When this is set, ShowMessage shows every box through this window's dispatcher, with the
        /// window as owner.
        /// </summary>
        public static Window OwnerWindow { get; set; }
        /// <summary>
        /// Set only when PrepareLicence fails in Validate; a later successful validation does not
        /// clear it.
        /// </summary>
        public string LastMessage { get; private set; }

        public static Version PROGRAMVERSION
        {
            get { return LizenzManager.m_version; }
            set { LizenzManager.m_version = value; }
        }

        public static string DemoLicFileName
        {
            get { return LizenzDateiKd.LicFile; }
        }

        /// <summary>
        /// Starts as true, so IsDemo reports demo until a validation reaches lpLicencePassed.
        /// </summary>
        private bool m_bIsDemo = true;
        /// <summary>
        /// A relative name that Init resolves under GetFullPath; if the file exists, its first line
        /// names the license file to use.
        /// </summary>
        private string m_strLicLocFileName = "liclocation";
        private string m_strLicFile = String.Empty;

        #endregion

        #region public methods

        #region constructors

        /// <summary>
        /// Private, so objects come only from Instance, which also runs Init.
        /// </summary>
        private LizenzManager()
        {
        }

        #endregion constructors

        /// <summary>
        /// Returns the customers' details as read from the Lic-File.
        /// </summary>
        public string Kunde
        {
            get { return m_strKunde; }
        }

        public bool IsDemo
        {
            get
            {
                // While m_bIsDebug is set, the getter reports full mode whatever m_bIsDemo holds;
                // the setter still writes the field.
                if (m_bIsDebug)
                {
                    return false;
                }
                return m_bIsDemo;
            }
            set
            {
                m_bIsDemo = value;
            }
        }

        public bool Is2D
        {
            get
            {
                if (m_bIsDebug)
                {
                    return true;
                }
                return m_bIs2D;
            }
        }

        public static LizenzManager Instance
        {
            get
            {
                // Init runs inside the lock, so concurrent first callers wait until the license
                // file is loaded. Because Init catches its own exceptions, instance is always
                // assigned here.
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = new LizenzManager();
                        instance.Init();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The order matters: version and company must be known before GetFullPath can build a
        /// path. Any exception leaves m_LicFile null and demo on.
        /// </summary>
        private void Init()
        {
            try
            {
                m_strProgram = LizenzDateiKd.ProgramName;
                m_strLicFileName = LizenzDateiKd.LicFile;

                //ermittle version
                if (m_version == null)
                {
                    //ist keine version angegeben worden wird die version der lib genommen
                    m_version = Assembly.GetAssembly(typeof(LizenzManager)).GetName().Version;
                }

                //ermittle die firma
                Assembly _assembly = Assembly.GetAssembly(typeof(LizenzManager));
                // If several company attributes are present, the last one wins.
                foreach (Attribute _entry in _assembly.GetCustomAttributes(true))
                {
                    if (_entry is AssemblyCompanyAttribute)
                    {
                        m_strFirma = (_entry as AssemblyCompanyAttribute).Company;
                    }
                }
                // Without a company name GetFullPath would build a path with an empty folder
                // segment. Throwing here sends Init into its catch block, so the program runs as
                // demo.
                if (String.IsNullOrEmpty(m_strFirma))
                {
                    throw new Exception("Der Firmenname konnte nicht ermittelt werden.");
                }

                //zunächst prüfen ob die liclocation datei vorhanden ist
                string fileName = GetFullPath(m_strLicLocFileName);
                // The pointer file takes precedence; the path read from it is used as it stands,
                // and nothing is copied in this branch.
                if (File.Exists(fileName))
                {
                    //verweist zum lizenzfile
                    m_strLicFile = GetLicFileFromLicLocFile(fileName);
                }
                else
                {
                    //verweist zum lizenzfile
                    m_strLicFile = GetFullPath(m_strLicFileName);
                    //existiert die Lic datei nicht wird sie aus dem startupordner kopiert
                    if (!File.Exists(m_strLicFile))
                    {
                        // Throws FileNotFoundException when the startup folder has no default
                        // file; the catch block below handles it.
                        CopyLicFileFromAppDir();
                    }
                }

                /* lesen der lizenzdatei */
                m_LicFile = new LizenzDateiKd(m_strLicFile);

                // A zero-size file keeps its LizenzDateiKd object but skips Init on it, so
                // Validate can reach its HasZeroSize branch and offer a restore.
                if (m_LicFile.HasZeroSize())
                {
                    return;
                }

                m_LicFile.Init();
            }
            catch (Exception ex)
            {
                Logger.Log.Info(ex);
                // This inner try keeps a failing message display from escaping Init, which runs
                // inside the Instance getter.
                try
                {
                    ShowMessage(String.Format(Properties.Resources.NeuInstallationErforderlich, ex.Message), string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception)
                {
                }

                // A null license file makes Validate take its early demo return.
                m_LicFile = null;
                m_bIsDemo = true;
            }
        }

        /// <summary>
        /// With an owner window set, the box stays modal to it instead of possibly opening behind
        /// the main window; it is shown on the window's thread, also when called from another one.
        /// </summary>
        private MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            if (OwnerWindow != null)
            {
                // Dispatcher.Invoke blocks the calling thread until the box closes and passes back
                // the user's choice.
                return OwnerWindow.Dispatcher.Invoke(() => MessageBox.Show(OwnerWindow, text, caption, button, image));
            }
            return MessageBox.Show(text, caption, button, image);
        }

        public bool IsSchullizenz
        {
            get { return m_bIsSchullizenz; }
        }

        public bool IsPrueflizenz
        {
            get { return m_bIsPrueflizenz; }
        }

        public bool IsDemoExpired
        {
            get { return m_bIsDemoExpired; }
        }

        public bool IsDemoLimitExceeded(int iCount)
        {
            // The comparison is strict and ignores the license state. Example: with DEMOLIMIT 80,
            // a count of 80 returns false and 81 returns true.
            if (iCount > DEMOLIMIT)
            {
                return true;
            }
            return false;
        }

        public bool IsElementLimitExceeded(int iCount)
        {
            // Counts of zero or below never exceed the limit.
            if (iCount <= 0)
            {
                return false;
            }

            // Example: with a limit of 50, a count of 50 returns false and 51 returns true. With
            // no limit read (0), every positive count returns true, so the result only has meaning
            // together with IsCountLimited.
            if (iCount > m_iElementLimit)
            {
                return true;
            }
            return false;
        }

        public bool IsCountLimited
        {
            get { return m_bIsCountLimited; }
        }

        public int ElementLimit
        {
            get { return m_iElementLimit; }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Requires m_strLicFile to be set already; Init sets it just before calling this.
        /// </summary>
        private void CopyLicFileFromAppDir()
        {
            //bestimme applikationsordner
            string startupDir = HelperClassGeneral.StartupPath;
            //save is demo licence filename
            string appLicFileName = Path.Combine(startupDir, m_strLicFileName);

            if (!File.Exists(appLicFileName))
            {
                throw new FileNotFoundException(string.Format("File {0} doesn't exist.", appLicFileName));
            }

            // GetFullPath(String.Empty) returns the version folder itself. File.Copy does not
            // create missing folders, so the folder is created first; with overwrite false, an
            // existing target makes the copy throw.
            Directory.CreateDirectory(GetFullPath(String.Empty));
            File.Copy(appLicFileName, m_strLicFile, false);
        }

        private string GetLicFileFromLicLocFile(string strFile)
        {
            using (TextReader txReader = new StreamReader(strFile))
            {
                // Only the first line is used; ReadLine returns null for an empty file.
                return txReader.ReadLine();
            }
        }

        private string GetFullPath(string strFile)
        {
            string strVersion = m_version.Major + "." + m_version.Minor;
            // The layout is CommonApplicationData\company\program\Major.Minor. Example: version
            // 4.1 and "liclocation" give ...\<company>\<program>\4.1\liclocation. This needs
            // m_version and m_strFirma to be set.
            string strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + m_strFirma + "\\" + m_strProgram + "\\" + strVersion;
            if (strFile == String.Empty)
            {
                return strPath;
            }
            else
            {
                return Path.Combine(strPath, strFile);
            }
        }

        /// <summary>
        /// Nach einer Netzwerkpanne ist eventuell ein freier Lizenzplatz im Netzwerk warten.
        /// </summary>
        public void ReValidateLicence()
        {
            // Shows messages but never asks about starting the assistant.
            Validate(null, false, true, true);
        }

        public void ValidateLicence(bool bShowLicAssiQuestion, bool bShowMessageBox = true, bool bValidateLZ = true, bool validate2D = false)
        {
            Validate(null, bShowLicAssiQuestion, bShowMessageBox, bValidateLZ, validate2D);
        }

        public void ValidateLicence(EventHandler evtExit = null)
        {
            // A call with no arguments binds to this overload, because the other one requires
            // bShowLicAssiQuestion. It asks about the assistant and shows messages.
            Validate(evtExit, true, true, true);
        }

        /// <summary>
        /// The checks run in this order: missing file, empty file, wrong file name, PrepareLicence,
        /// then module validation. Each of the first four can return early; an early return skips
        /// the customer, element-limit and school reads at the end, and those fields keep their
        /// earlier values.
        /// </summary>
        private void Validate(EventHandler evtExit, bool bShowLicAssiQuestion, bool bShowMessageBox = true, bool bValidateLZ = true, bool validate2D = false)
        {
            if (m_LicFile == null)
            {
                //Standardmäßig DEMO
                m_bIsDemo = true;
                Logger.Log.Info("Licfile is null setting program to DEMO");
                return;
            }

            if (m_LicFile.HasZeroSize())
            {
                // If RestoreLizenzOrGetNew returns true, validation goes on with the same
                // m_LicFile object. Without message boxes the method only logs and returns, and
                // m_bIsDemo stays unchanged.
                if (bShowMessageBox)
                {
                    if (!LizenzAssistent.RestoreLizenzOrGetNew(m_LicFile))
                        return;
                }
                else
                {
                    Console.WriteLine(Properties.Resources.LizenzDefektOderNichtVorhanden);
                    Logger.Log.Info(Properties.Resources.LizenzDefektOderNichtVorhanden);
                    return;
                }
            }

            //Kontrolle Dateiname entspricht Demo...
            string strFile = Path.GetFileName(m_strLicFile);
            // The file name without its path is compared, ignoring case, with
            // LizenzDateiKd.LicFile, the same name Init uses. A pointer file that names a file
            // with another name therefore ends here in demo mode.
            if (String.Compare(strFile, DemoLicFileName, true) != 0)
            {
                if (bShowMessageBox)
                {
                    LizenzAssistent.ShowLizenzUngueltigFalscherName(DemoLicFileName, strFile, m_strProgram);
                }
                else
                {
                    Logger.Log.Info(String.Format(Properties.Resources.NameLizenzdateiUngueltigLang, strFile, m_strProgram));
                }

                m_bIsDemo = true;
                return;
            }

            //Kontrolldatum am Lizenzfile ändert sich bei jeder Änderung im Lizenzfile
            m_LicFile.SetCheckSysdateChanged(true); //Kontrolle Sysdatum...
            m_LicFile.SetOpenShareMode(1);

            //Kontrolle: existiert LIZENZ-Datei, lässt sich die Datei öffnen, ist sie und der
            //DLL-File komplett unversehrt und entspricht sie der einsetzbaren Version...
            //die lizenz wird geprüft
            ELicProtRetVals retVal = m_LicFile.PrepareLicence();
            // When the license cannot be prepared, the method records the message, sets demo and
            // expired, and returns before reading the customer data.
            if (retVal != ELicProtRetVals.lpOK)
            {
                //Konnte keine Lizenz gelesen werden, wird eine Fehlermeldung geliefert
                string errMsg = String.Format(Properties.Resources.LizenzProbleme, m_LicFile.GetErrorMessage(retVal));
                LastMessage = errMsg;
                Logger.Log.Info(errMsg);

                if (bShowMessageBox)
                {
                    // An invalid installation code gets the hardware-code dialog instead of the
                    // plain message box.
                    if (retVal == ELicProtRetVals.lpInvalidInstCode)
                    {
                        LizenzAssistent.ShowHwCodeUngueltig(m_LicFile);
                    }
                    else
                    {
                        ShowMessage(errMsg, Properties.Resources.LizenzManager, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                m_bIsDemo = true;
                m_bIsGipsAdv = true;

                //dennoch als abgelaufen markieren
                m_bIsDemoExpired = true;

                if (bShowMessageBox)
                {
                    ShowMessage(errMsg, Properties.Resources.LizenzManager, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return;
            }
            else
            {
                // The result of validating this module decides the demo state; each case below
                // sets m_bIsDemo explicitly.
                retVal = m_LicFile.Validate("D1000");
                switch (retVal)
                {
                    case ELicProtRetVals.lpLicencePassed:
                        {
                            //Restzeit der Lizenz bestimmen
                            int iRestTage = m_LicFile.RemainingDays("D1000");
                            m_bIsDemo = false;
                            //prüft ob die Lizenz in weniger als 15 Tagen ausläuft
                            if (bShowMessageBox && iRestTage > -1 && iRestTage < 15)
                            {
                                LizenzAssistent.ShowLicenceExpiresSoon(m_LicFile, iRestTage);
                            }
                            break;
                        }
                    case ELicProtRetVals.lpLicenceDemoMode:
                        {
                            //im Demo-Mode evtl. informieren wie man die Vollversion freischaltet...
                            if (bShowLicAssiQuestion)
                            {
                                if (ShowMessage(Properties.Resources.DemoFrageStartenLizenzassistent,
                                    Properties.Resources.Lizenzstatus, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    // Answering Yes starts the assistant and returns at once,
                                    // skipping ValidateDemoExpired and the customer reads. The
                                    // blocking variant re-runs Init and Validate itself on exit
                                    // code 0; the callback variant does so in Process_Exited.
                                    if (evtExit == null)
                                    {
                                        StartAssistent();
                                        return;
                                    }
                                    else
                                    {
                                        StartAssistent(evtExit);
                                        return;
                                    }
                                }
                            }
                            //dennoch in den Demomodus
                            m_bIsDemo = true;

                            break;
                        }
                    case ELicProtRetVals.lpTooManyModuleUser:
                        {
                            Logger.Log.Info(Properties.Resources.KeinFreienLizenzen);
                            if (bShowMessageBox)
                            {
                                //keine freie Lizenz vorhanden
                                if (!m_LicFile.IsNetzLizenz())
                                {
                                    // For a local license the user is offered to free a seat;
                                    // cancelling that dialog shows a warning. A network license
                                    // shows who uses the seats instead.
                                    if (LizenzAssistent.FreeLocalLizenz(m_LicFile) == TaskDialogResult.Cancel)
                                    {
                                        ShowMessage(Properties.Resources.KeinFreienLizenzen, Properties.Resources.Lizenzstatus, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }
                                }
                                else
                                {
                                    LizenzAssistent.ShowUsedNetLic(m_LicFile);
                                }
                            }
                            m_bIsDemo = true;
                            break;
                        }
                    case ELicProtRetVals.lpLicTampered:
                        {
                            Logger.Log.Info(Properties.Resources.LizenzManipuliert);
                            if (bShowMessageBox)
                            {
                                ShowMessage(Properties.Resources.LizenzManipuliert, Properties.Resources.Lizenzstatus, MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            m_bIsDemo = true;
                            m_bIsDemoExpired = true;
                            break;
                        }
                    case ELicProtRetVals.lpInvalidLicFile:
                        {
                            Logger.Log.Info(Properties.Resources.LizenzUngueltig);
                            if (bShowMessageBox)
                            {
                                LizenzAssistent.ShowHwCodeUngueltig(m_LicFile);
                            }
                            m_bIsDemo = true;
                            m_bIsDemoExpired = true;
                            break;
                        }
                    case ELicProtRetVals.lpLicenceExpired:
                        {
                            Logger.Log.Info(Properties.Resources.LizenzAbgelaufen);
                            if (bShowMessageBox)
                            {
                                ShowMessage(Properties.Resources.LizenzAbgelaufen, Properties.Resources.Lizenzstatus, MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                            m_bIsDemo = true;
                            m_bIsDemoExpired = true;
                            break;
                        }
                    case ELicProtRetVals.lpNoLicFileAccess:
                        {
                            Logger.Log.Info(Properties.Resources.FehlendeDateiBerechtigungen);
                            //fehlende Benutzerrechte
                            if (bShowMessageBox)
                            {
                                LizenzAssistent.FehlendeDateiBerechtigungen(m_LicFile);
                            }
                            m_bIsDemo = true;
                            m_bIsDemoExpired = true;
                            break;
                        }
                    // Any other result falls back to demo without setting the expired flag here.
                    default:
                        {
                            Logger.Log.Info("Unknown RetVal " + retVal.ToString() + " switching to DEMO");
                            Logger.Log.Info(m_LicFile.GetErrorMessage(retVal));
                            m_bIsDemo = true;
                            break;
                        }
                }//switch

                if (m_bIsDemo)
                {
                    // ValidateDemoExpired first clears m_bIsDemoExpired. The final expired flag of
                    // every demo outcome therefore depends only on the demo module's result,
                    // including the cases above that had set it.
                    ValidateDemoExpired();
                }
            }

            //Kundendaten bestimmen
            m_strKunde = m_LicFile.GetVal("I9001", "TLI") + " - " + m_LicFile.GetCustomer();
            //Elementlimit
            int.TryParse(m_LicFile.GetVal("M0001", "TLI"), out m_iElementLimit);
            //hat die Lizenz ein Elementlimit?
            if (m_iElementLimit > 0)
            {
                // The flag is only ever set here, never cleared, so it stays true after a later
                // validation reads no limit.
                m_bIsCountLimited = true;
            }

            // Runs only on paths that reach the end of Validate.
            ValidateSchullizenz();
        }

        private void ValidateSchullizenz()
        {
            // An exception is logged and leaves m_bIsSchullizenz at its previous value.
            try
            {
                ELicProtRetVals retVal = m_LicFile.Validate("M0300");
                m_bIsSchullizenz = (retVal == ELicProtRetVals.lpLicencePassed);
            }
            catch (Exception ex)
            {
                Logger.Log.Info(ex);
            }
        }

        private void ValidatePrueflizenz()
        {
            try
            {
                ELicProtRetVals retVal = m_LicFile.Validate("M0500");
                m_bIsPrueflizenz = (retVal == ELicProtRetVals.lpLicencePassed);
            }
            catch (Exception ex)
            {
                Logger.Log.Info(ex);
            }
        }

        /// <summary>
        /// Public, and it dereferences m_LicFile without a check, so it needs a loaded license
        /// file. The expired flag becomes true only for an expired or tampered result.
        /// </summary>
        public void ValidateDemoExpired()
        {
            m_bIsDemoExpired = false;
            ELicProtRetVals retVal = m_LicFile.Validate("M0002");
            if (retVal == ELicProtRetVals.lpLicenceExpired || retVal == ELicProtRetVals.lpLicTampered)
            {
                m_bIsDemoExpired = true;
                Logger.Log.Info(Properties.Resources.LizenzDemoAbgelaufen);
            }
        }

        /// <summary>
        /// Shared by StartAssistentPre, both StartAssistent variants and Process_Exited; each
        /// launch replaces it.
        /// </summary>
        Process process;

        /// <summary>
        /// Prepares the process without starting it. The arguments are the key, the quoted config
        /// file path, the current language, then every extra argument appended unquoted with a
        /// space. Any failure is shown in a box and returns false.
        /// </summary>
        private bool StartAssistentPre(string[] args = null)
        {
            string path;
            try
            {
                path = m_LicFile.GetLizenzAssiPath(m_strLizenzAssiName);
                Logger.Log.Info(path);
                process = new Process();
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = path;
                // The working directory is the folder of this assembly, not the assistant's
                // folder.
                string workingDirectory = Path.GetDirectoryName(Assembly.GetAssembly(typeof(LizenzManager)).Location);
                process.StartInfo.WorkingDirectory = workingDirectory;
                process.StartInfo.Arguments = m_LicFile.PKey + " \"" + m_LicFile.LizenzAssiConfigFile + "\" " + HelperClassGeneral.CurrentLanguage;

                if (args != null)
                {
                    foreach (var a in args)
                    {
                        process.StartInfo.Arguments += " " + a;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocks until the assistant exits. On exit code 0 the license is released and Init and
        /// Validate run again, this time without the assistant question, so no second prompt
        /// follows. The method returns true only for exit code 0.
        /// </summary>
        public bool StartAssistent(string[] args = null)
        {
            try
            {
                if (!StartAssistentPre(args))
                {
                    return false;
                }

                process.Start();
                process.WaitForExit();

                //esecute with code 0 means licassistent exited successfully, code 1 is user interruption
                if (process.ExitCode == 0)
                {
                    Logger.Log.Info("Reinit Licence");
                    //deinit but no demo
                    m_LicFile.QuitLicence(false);
                    //init
                    Init();
                    //validate
                    Validate(null, false, true, true);
                }

                //return success
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns right after starting the process. EnableRaisingEvents must be true for Exited to
        /// fire, and evtExit is stored before Start so the handler can find it. If preparation
        /// fails, evtExit is called at once with Ok false.
        /// </summary>
        public void StartAssistent(EventHandler evtExit)
        {
            try
            {
                if (!StartAssistentPre())
                {
                    //nicht erfolgreich
                    LizenzManagerExitEventArgs args = new LizenzManagerExitEventArgs()
                    {
                        Ok = false
                    };

                    evtExit(this, args);
                    return;
                }

                process.EnableRaisingEvents = true;
                process.Exited += Process_Exited;
                this.evtExit = evtExit;
                process.Start();
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Runs on the thread that raises Exited, not necessarily the UI thread; ShowMessage
        /// marshals boxes only when OwnerWindow is set. It repeats the blocking variant's reload,
        /// then reports Ok and the raw exit code.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            //esecute with code 0 means licassistent exited successfully, code 1 is user interruption
            if (process.ExitCode == 0)
            {
                Logger.Log.Info("Reinit Licence");
                //deinit but no demo
                m_LicFile.QuitLicence(false);
                //init
                Init();
                //validate
                Validate(null, false, true, true);
            }

            LizenzManagerExitEventArgs args = new LizenzManagerExitEventArgs();
            //return success
            args.Ok = process.ExitCode == 0;
            args.ExitCode = process.ExitCode;

            evtExit(this, args);
        }

        /// <summary>
        /// Öffnet den LicenceViewer
        /// </summary>
        public void ShowLizenzViewer()
        {
            // Does nothing when Init could not load a license file.
            if (m_LicFile == null)
            {
                return;
            }

            m_LicFile.ShowLicViewer();
        }

        /// <summary>
        /// Gibt die Belegten Lizenzarbeitsplätze frei.
        /// </summary>
        public bool QuitLicence()
        {
            try
            {
                if (m_LicFile != null)
                {
                    m_LicFile.QuitLicence(!m_bIsDemo);
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        #endregion private methods

        ~LizenzManager()
        {
            // Dispose sets m_LicFile to null, so after Dispose this call returns false without
            // releasing anything again.
            QuitLicence();
        }

        public void Dispose()
        {
            // Always passes false regardless of the demo state. The static instance still points
            // to this object, so later Instance calls get it back with a null license file, and
            // Validate then reports demo.
            if (m_LicFile != null)
            {
                m_LicFile.QuitLicence(false);
                m_LicFile = null;
            }
        }
    }
}
