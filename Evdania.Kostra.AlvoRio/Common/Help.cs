/*
 * Opens the application's help content and related resources. It shows compiled help topics by id
 * next to a hidden parent form, then resizes the help viewer window. It also launches bundled PDF
 * documents and web pages through the shell. One lazily created instance serves all callers and
 * holds the help file path. The static parent form and the Win32 imports let the static move
 * routine find the help window among the current process's threads by its class name and move it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Evdania.Kostra.Common;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Evdania.Kostra.AlvoRio.Common
{
    public class Help
    {
        /// <summary>
        /// Guards the lazy creation of the single instance, so concurrent first calls still produce
        /// only one object.
        /// </summary>
        private static readonly object lockObject = new object();
        private static Help instance = null;
        private List<HelpItem> m_HelpItems;
        private delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lp);
        /// <summary>
        /// Takes the lock on every read, not just the first, then creates the instance only while
        /// it is still null.
        /// </summary>
        public static Help Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (instance == null)
                        instance = new Help();
                    return instance;
                }
            }
        }
        const string HELPFILE = "ALVORIO-2020.chm";

        const string HELPURL = "http://www.vendor.example/Help/";
        const string ANWENDUNGSHILFE = "Anwendungshilfe_ALVORIO-2020.pdf";
        const string SYNTHESEBERICHT = "Synthesebericht_MUNSTAR.pdf";

        private string m_strHelpfile;

		private Help()
		{
			// The help file is expected next to the startup path, not in the working directory.
			m_strHelpfile = Path.Combine(HelperClassGeneral.StartupPath, HELPFILE);

            // Maps string ids to relative page addresses; ids "200" and "1000" point to the same
            // page.
            m_HelpItems = new List<HelpItem>();
            m_HelpItems.Add(new HelpItem() { Id = "200", url = "/index.html#t=hystem-extran_7-6%2Fkonzept%2FGrundlagen.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "500", url = "/index.html#t=hystem-extran_7-6%2Fsoftwareverwaltung%2FLizenzierung.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "600", url = "/index.html#t=hystem-extran_7-6%2Fprojektbearbeitung%2FProjekteigenschaften_definieren.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "610", url = "/index.html#t=hystem-extran_7-6%2Fsimulationen%2FKombinierte_Simulation_Hystem-Extran.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "630", url = "/index.html#t=hystem-extran_7-6%2Foptionen%2FHistorie1.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "700", url = "/index.html#t=hystem-extran_7-6%2Fanwendungsoberflaeche%2FWerkzeugleiste.htm" });
            m_HelpItems.Add(new HelpItem() { Id = "1000", url = "/index.html#t=hystem-extran_7-6%2Fkonzept%2FGrundlagen.htm" });
        }
        private static Form secretHelpParentWindow;

        /// <summary>
        /// Created on first access and reused afterwards, so every help call shares one owner form.
        /// </summary>
        public static Form SecretHelpParentWindow
        {
            get
            {
                if (secretHelpParentWindow == null)
                    secretHelpParentWindow = new Form();
                return secretHelpParentWindow;
            }
        }
        /// <summary>
        /// Calls the callback once for each top-level window of the given thread, until the
        /// callback returns false.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool EnumThreadWindows(int  // thread identifier
              tid, EnumThreadWndProc  // callback function
              callback,
          IntPtr lp);        // application-defined value
        [DllImport("user32.dll")]
        static extern int GetClassName(IntPtr hWnd, StringBuilder buffer, int buflen);
        [DllImport("user32.dll")]
        static extern bool MoveWindow(IntPtr hwnd, int x, int y, int width, int height, bool repaint); // Window to be moved (WINDOW_HANDLE) // New X pos // New Y pos // New Width // New Height // Repaint Window?
        /// <summary>
        /// Topic ids are passed as decimal text, so 610 becomes "610" for the TopicId lookup.
        /// </summary>
        public void ShowHelp(int iIndex)
        {
            // WIN HELP
            System.Windows.Forms.Help.ShowHelp(SecretHelpParentWindow, this.m_strHelpfile, HelpNavigator.TopicId, iIndex.ToString());
            // Runs after ShowHelp has returned, so the viewer window should already exist when the
            // enumeration looks for it.
            TryIncreaseHelpWindowSize();
            return;
        }

        /// <summary>
        /// Any exception is swallowed, so a failed resize never disturbs the help display itself.
        /// </summary>
        private static void TryIncreaseHelpWindowSize()
        {
            try
            {
                // Moves the window directly on the parent form's own thread; otherwise posts the
                // move to that thread without waiting.
                if (!Help.SecretHelpParentWindow.InvokeRequired)
                    MoveHelpWindow(new Rectangle(0, 0, 1100, 850));
                else
                {
                    SecretHelpParentWindow.BeginInvoke(new MethodInvoker(() =>
                    {
                        MoveHelpWindow(new Rectangle(0, 0, 1100, 850));
                    }));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The document is resolved against the executing assembly's folder and opened through the
        /// shell with its default viewer.
        /// </summary>
        private void StartDokument(string strDateiname)
        {
            try
            {
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                Process.Start(Path.Combine(path, strDateiname));
            }
            catch (System.Exception ex)
            {
                // On failure, shows the full attempted path and the exception text in a message
                // box instead of rethrowing.
                string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                System.Windows.MessageBox.Show(Path.Combine(path, strDateiname) + Environment.NewLine + ex.Message);
            }
        }

        public void ShowAnwendungshilfe()
        {
            StartDokument(ANWENDUNGSHILFE);
        }

        public void ShowSynthesebericht()
        {
            StartDokument(SYNTHESEBERICHT);
        }

        private void StartWebSide(string strURL)
        {
            Process.Start(strURL);
        }

        public void StartEvdaniaHomePage()
        {
            StartWebSide("http://www.vendor.example");
        }

        public void StartSOLNEREXHomePage()
        {
            StartWebSide("http://www.SOLNEREX.de");
        }

        /// <summary>
        /// Places the first matching viewer window found on each thread at rc, for example at 0,0
        /// with a size of 1100 by 850, with no immediate repaint.
        /// </summary>
        public static void MoveHelpWindow(Rectangle rc)
        {
            //In this case we don´t have the windows handle because it´s not our C# aplication but we can use the thidentifier of the help window to 
            //Compare it with the process thread identifier so when EnumThreadWindows finds it, we send the coordinates.
            EnumThreadWndProc callback = new EnumThreadWndProc((hWnd, lp) =>
            {
                // Class names are read into a 260-character buffer and compared exactly, including
                // case.
                StringBuilder buffer = new StringBuilder(260);
                GetClassName(hWnd, buffer, buffer.Capacity); // Get the window name into the 'buffer' variable...
                if (buffer.ToString() == "HH Parent") // ...Then compare if its our window.
                {
                    // If it is our window, move it to the specified coords.
                    MoveWindow(hWnd, rc.Left, rc.Top, rc.Width, rc.Height, false);

                    // return false to stop the callback looking once we found our window
                    return false;
                }
                // Keeps the enumeration going for windows of other classes.
                return true;
            });
            // This part is to enumerate windows & check which one is ours
            foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
            {
                // Every thread of the current process is searched, because the viewer window's
                // handle is not returned by ShowHelp.
                EnumThreadWindows(thread.Id, callback, IntPtr.Zero);
            }
        }
    }
    /// <summary>
    /// Pairs a help id with a page address; both are public fields with no checks.
    /// </summary>
    public class HelpItem
    {
        public string Id;
        public string url;

        public HelpItem()
        {
        }
    }
}
