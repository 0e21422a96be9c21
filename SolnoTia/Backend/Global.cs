using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BelneDor.Backend;
using Microsoft.WindowsAPICodePack.Net;
using Newtonsoft.Json;
using RensaRix.Sentry;
using RensaRix.Shared;
using SolnoTia.Properties;

namespace SolnoTia.Backend
{
    /// <summary>
    /// The UI's shared state and helpers: the log, the launch parameters, the Inter fonts, the colour
    /// scheme, the drawing helpers of the Virtual* controls, the menu images and the VPN locations.
    /// </summary>
    public static class Global
    {
        #region Native

        [DllImport("user32.dll")]
        private static extern bool LockWindowUpdate(IntPtr hWndLock);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        private static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont, IntPtr pdv, ref uint pcFonts);

        [DllImport("gdi32.dll")]
        private static extern bool RemoveFontMemResourceEx(IntPtr fh);

        #endregion

        #region Variables (Private)

        private static readonly object p_LogLock = new object();

        private static readonly List<PrivateFontCollection> p_FontCollections = new List<PrivateFontCollection>();
        private static readonly List<IntPtr> p_FontMemory = new List<IntPtr>();
        private static readonly List<IntPtr> p_FontResources = new List<IntPtr>();

        private static Control p_LockedControl;

        /// <summary>
        /// The UI, whose window asks the user about a reported entry (see Report).
        /// </summary>
        private static Control p_Window;

        #endregion

        #region Launch parameters

        /// <summary>
        /// The log file the launcher writes to; the UI appends to the same file. The launcher sends
        /// a new one each day (window message 200).
        /// </summary>
        public static string LogFile { get; set; }

        /// <summary>
        /// The folder of every program's log files, the same one the launcher and the uninstaller use.
        /// </summary>
        public static string LogFolder => Platform.LogFolder;

        /// <summary>
        /// The launcher's folder (Application.StartupPath), given in the launch string.
        /// </summary>
        public static string AppPath { get; private set; }

        /// <summary>
        /// The launcher's update level (see UpdateLevel).
        /// </summary>
        public static int UpdateLevel { get; private set; }

        /// <summary>
        /// True once Initialize has run to its end.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Takes the launch parameters (log file, launcher folder, update level), loads the fonts and
        /// the flags of the VPN locations.
        /// </summary>
        public static void Initialize(Control control, string logFile, string appPath, int updateLevel)
        {
            LogFile = logFile;
            AppPath = appPath;
            UpdateLevel = updateLevel;
            p_Window = control;

            // A second run (a new launch string, or the UI loaded again) keeps the fonts already
            // loaded, which the controls' fonts still use; FreeMemoryFonts lets them be loaded anew.
            if (p_FontCollections.Count == 0)
            {
                InterBlack = LoadMemoryFont(Resources.Inter_Black);
                InterBold = LoadMemoryFont(Resources.Inter_Bold);
                InterExtraBold = LoadMemoryFont(Resources.Inter_ExtraBold);
                InterExtraLight = LoadMemoryFont(Resources.Inter_ExtraLight);
                InterLight = LoadMemoryFont(Resources.Inter_Light);
            }

            VPNFlags.Clear();
            foreach (string countryCode in VPNCountries.Keys)
            {
                VPNFlags[countryCode] = (Bitmap)Resources.ResourceManager.GetObject("Flag" + countryCode, Resources.Culture);
            }

            IsInitialized = true;

            LogEvent(typeof(Global), string.Format("Initialized for {0}, Application path: {1}, Update level: {2}, Font: {3}",
                control.GetType().Name, appPath, updateLevel, InterBold.Name), false, false, false, "Initialize");
        }

        #endregion

        #region Log

        /// <summary>
        /// Appends a line to the log file: time, type and method, and the message. printOut writes the
        /// line to the console as well, isError marks it as an error, stackTrace adds where it was
        /// logged from, and suppress (the callers' debug switches) leaves the line out. An error with
        /// its stack trace is also reported (see Report).
        /// </summary>
        public static void LogEvent(Type type, string message, bool printOut = false, bool isError = false, bool stackTrace = false,
            string methodName = "", bool suppress = false)
        {
            if (suppress)
            {
                return;
            }

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}: {3}{4}{5}", DateTime.Now, type.FullName,
                string.IsNullOrEmpty(methodName) ? string.Empty : "." + methodName, isError ? "Error: " : string.Empty, message,
                stackTrace ? Environment.NewLine + Environment.StackTrace : string.Empty);

            if (printOut)
            {
                Console.WriteLine(line);
            }

            try
            {
                lock (p_LogLock)
                {
                    // The launcher writes to the same file from the same process.
                    using (FileStream stream = new FileStream(LogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Nowhere left to report it
            }

            if (isError && stackTrace)
            {
                Report(type, message, line, false);
            }
        }

        /// <summary>
        /// Logs an exception: its message, or with stackTrace the whole exception (type, message,
        /// stack and inner exceptions). isError false logs it as a warning; an error with its stack
        /// trace is also reported (see Report).
        /// </summary>
        public static void LogEvent(Type type, Exception ex, bool printOut = false, bool isError = true, bool stackTrace = true,
            string methodName = "")
        {
            LogEvent(type, (isError ? string.Empty : "Warning: ") + (stackTrace ? ex.ToString() : ex.GetType().Name + ": " + ex.Message),
                printOut, isError, false, methodName);
            if (isError && stackTrace)
            {
                Report(type, ex.GetType().Name + ": " + ex.Message, ex.ToString(), true);
            }
        }

        /// <summary>
        /// Sends a reported entry as an event to the error-report API (Settings.EventURL), at most one
        /// an hour (Settings.LastSentryEvent), and posts its event id to the UI's window, which asks
        /// the user about it: an exception opens the crash-report form (WM_USER 400), a message the
        /// feedback form (401). The data is the report's subject, the details the event's message.
        /// </summary>
        private static void Report(Type type, string data, string details, bool fatal)
        {
            if (p_Window == null || p_Window.IsDisposed || DateTime.Now < Settings.Default.LastSentryEvent.AddHours(1))
            {
                return;
            }
            Settings.Default.LastSentryEvent = DateTime.Now;
            Task.Run(() =>
            {
                try
                {
                    Settings.Default.Save();
                    using (UserFeedbackWebClient client = new UserFeedbackWebClient(data, string.Empty, fatal, string.Empty))
                    {
                        EventId eventId = JsonConvert.DeserializeObject<EventId>(client.UploadString(Settings.Default.EventURL,
                            JsonConvert.SerializeObject(new { level = fatal ? "fatal" : "error", logger = type.FullName, platform = "csharp", message = details })));
                        Win32.SendMessage(p_Window.Handle, Win32.WM_USER, new IntPtr(fatal ? 400 : 401), JsonConvert.SerializeObject(new SentryDetails { Data = data, EventID = eventId.Id }));
                    }
                }
                catch (Exception ex)
                {
                    LogEvent(typeof(Global), ex, false, false, false, "Report");
                }
            });
        }

        #endregion

        #region Fonts

        public static FontFamily InterBlack { get; private set; } = FontFamily.GenericSansSerif;
        public static FontFamily InterBold { get; private set; } = FontFamily.GenericSansSerif;
        public static FontFamily InterExtraBold { get; private set; } = FontFamily.GenericSansSerif;
        public static FontFamily InterExtraLight { get; private set; } = FontFamily.GenericSansSerif;
        public static FontFamily InterLight { get; private set; } = FontFamily.GenericSansSerif;

        /// <summary>
        /// Loads a font file held in the resources into its own private collection (and, on Windows, into
        /// GDI, for the native text boxes). Data that is no font gives the installed Inter family or,
        /// lacking that, the generic sans-serif one.
        /// </summary>
        private static FontFamily LoadMemoryFont(byte[] fontData)
        {
            if (fontData != null && fontData.Length > 0)
            {
                IntPtr memory = Marshal.AllocCoTaskMem(fontData.Length);
                Marshal.Copy(fontData, 0, memory, fontData.Length);

                PrivateFontCollection collection = new PrivateFontCollection();
                try
                {
                    // The collection reads the font from this memory for as long as it lives, so
                    // both are released together in FreeMemoryFonts.
                    collection.AddMemoryFont(memory, fontData.Length);
                }
                catch (Exception ex)
                {
                    LogEvent(typeof(Global), ex, false, false, false, "LoadMemoryFont");
                }

                p_FontCollections.Add(collection);
                p_FontMemory.Add(memory);

                if (collection.Families.Length > 0)
                {
                    if (Platform.IsWindows)
                    {
                        uint fonts = 0;
                        p_FontResources.Add(AddFontMemResourceEx(memory, (uint)fontData.Length, IntPtr.Zero, ref fonts));
                    }
                    return collection.Families[0];
                }
            }

            try
            {
                return new FontFamily("Inter");
            }
            catch (ArgumentException)
            {
                return FontFamily.GenericSansSerif;
            }
        }

        /// <summary>
        /// Releases the fonts loaded from the resources, with their memory; the font properties go back
        /// to the generic sans-serif family.
        /// </summary>
        public static void FreeMemoryFonts()
        {
            InterBlack = FontFamily.GenericSansSerif;
            InterBold = FontFamily.GenericSansSerif;
            InterExtraBold = FontFamily.GenericSansSerif;
            InterExtraLight = FontFamily.GenericSansSerif;
            InterLight = FontFamily.GenericSansSerif;

            foreach (IntPtr resource in p_FontResources)
            {
                RemoveFontMemResourceEx(resource);
            }
            p_FontResources.Clear();

            foreach (PrivateFontCollection collection in p_FontCollections)
            {
                collection.Dispose();
            }
            p_FontCollections.Clear();

            foreach (IntPtr memory in p_FontMemory)
            {
                Marshal.FreeCoTaskMem(memory);
            }
            p_FontMemory.Clear();
        }

        #endregion

        #region Colours

        // Surfaces
        public static readonly Color ControlColor = Color.FromArgb(234, 238, 243);
        public static readonly Color ControlColorLight = Color.FromArgb(247, 249, 251);
        public static readonly Color ControlColorDark = Color.FromArgb(200, 208, 218);
        public static readonly Color Background_Gray = Color.FromArgb(239, 244, 247);
        public static readonly Color Background_Green = Color.FromArgb(224, 247, 233);
        public static readonly Color Background_Yellow = Color.FromArgb(255, 244, 214);
        public static readonly Color LandingColor = Color.FromArgb(24, 36, 84);
        public static readonly Color LandingImageColor = Color.FromArgb(205, 218, 255);

        // Text
        public static readonly Color LabelColor = Color.FromArgb(33, 37, 41);
        public static readonly Color HelpColor = Color.FromArgb(110, 120, 135);
        public static readonly Color DisabledColor = Color.FromArgb(160, 168, 180);
        public static readonly Color DisabledTextColor = Color.FromArgb(150, 155, 165);
        public static readonly Color EnabledColor = Color.FromArgb(52, 199, 89);
        public static readonly Color CheckColor = Color.FromArgb(140, 150, 165);

        // Buttons
        public static readonly Color DefaultButtonColor = Color.FromArgb(72, 110, 245);
        public static readonly Color ButtonColor = Color.FromArgb(232, 238, 255);
        public static readonly Color ButtonColor2 = Color.FromArgb(236, 240, 245);
        public static readonly Color ButtonColor_Red = Color.FromArgb(235, 87, 87);

        // Notices: background and text
        public static readonly Color InfoColor = Color.FromArgb(224, 236, 255);
        public static readonly Color InfoTextColor = Color.FromArgb(41, 98, 255);
        public static readonly Color AntivirusColor = Color.FromArgb(255, 240, 200);
        public static readonly Color AntivirusTextColor = Color.FromArgb(230, 145, 0);
        public static readonly Color ErrorColor = Color.FromArgb(253, 228, 228);
        public static readonly Color ErrorTextColor = Color.FromArgb(220, 53, 69);

        // Status (the logo's colours)
        public static readonly Color LogoColor_Green = Color.FromArgb(40, 199, 111);
        public static readonly Color LogoColor_Yellow = Color.FromArgb(255, 184, 0);
        public static readonly Color LogoColor_Red = Color.FromArgb(234, 67, 53);

        /// <summary>
        /// The colour with amount taken off each of red, green and blue (not below 0).
        /// </summary>
        public static Color Darken(this Color color, int amount = 10)
        {
            return Color.FromArgb(color.A, Math.Max(color.R - amount, 0), Math.Max(color.G - amount, 0), Math.Max(color.B - amount, 0));
        }

        /// <summary>
        /// The colour with amount added to each of red, green and blue (not above 255).
        /// </summary>
        public static Color Lighten(this Color color, int amount = 10)
        {
            return Color.FromArgb(color.A, Math.Min(color.R + amount, 255), Math.Min(color.G + amount, 255), Math.Min(color.B + amount, 255));
        }

        /// <summary>
        /// Mixes two colours: amount 1 gives color1, 0 gives color2.
        /// </summary>
        public static Color BlendColors(Color color1, Color color2, double amount)
        {
            return Color.FromArgb(
                Convert.ToInt32(color1.A * amount + color2.A * (1 - amount)),
                Convert.ToInt32(color1.R * amount + color2.R * (1 - amount)),
                Convert.ToInt32(color1.G * amount + color2.G * (1 - amount)),
                Convert.ToInt32(color1.B * amount + color2.B * (1 - amount)));
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Sets up a graphics for smooth shapes, scaled images and anti-aliased text.
        /// </summary>
        public static void AdjustGraphicsParams(Graphics g)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
        }

        /// <summary>
        /// A rectangle with rounded corners; diameter is the size of the corners' arcs, at most the
        /// rectangle's smaller side (which gives a pill).
        /// </summary>
        private static GraphicsPath GetRoundedRectangle(RectangleF rect, float diameter)
        {
            GraphicsPath path = new GraphicsPath();
            diameter = Math.Min(diameter, Math.Min(rect.Width, rect.Height));

            if (diameter <= 0)
            {
                path.AddRectangle(rect);
                return path;
            }

            path.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90);
            path.AddArc(rect.Right - diameter, rect.Y, diameter, diameter, 270, 90);
            path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);
            path.AddArc(rect.X, rect.Bottom - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();

            return path;
        }

        public static void FillRoundedRectangle(Graphics g, RectangleF rect, Brush brush, float radius)
        {
            using (GraphicsPath path = GetRoundedRectangle(rect, radius))
            {
                g.FillPath(brush, path);
            }
        }

        public static void DrawRoundedRectangle(Graphics g, RectangleF rect, Pen pen, float radius)
        {
            using (GraphicsPath path = GetRoundedRectangle(rect, radius))
            {
                g.DrawPath(pen, path);
            }
        }

        /// <summary>
        /// A soft shadow filling rect: transparent at its edge, growing over size pixels inwards to 40% of
        /// the colour's alpha, and even over the rest. It is drawn as stacked rounded rectangles, each one
        /// further in, as many as the alpha allows (at least 1/255 each).
        /// </summary>
        public static void DrawShadow(Graphics g, RectangleF rect, Color color, float size)
        {
            double target = color.A / 255.0 * 0.4;
            int layers = Math.Max(Math.Min(Convert.ToInt32(Math.Round(target * 255)), Convert.ToInt32(Math.Ceiling(size))), 1);
            int alpha = Math.Max(Convert.ToInt32(255 * (1 - Math.Pow(1 - target, 1.0 / layers))), 1);
            float step = size / layers;

            using (SolidBrush brush = new SolidBrush(Color.FromArgb(alpha, color)))
            {
                for (int i = 0; i < layers; i++)
                {
                    float inset = i * step;
                    RectangleF layer = new RectangleF(rect.X + inset, rect.Y + inset, rect.Width - 2 * inset, rect.Height - 2 * inset);

                    if (layer.Width <= 0 || layer.Height <= 0)
                    {
                        break;
                    }

                    FillRoundedRectangle(g, layer, brush, 2 * (size - inset) + 28);
                }
            }
        }

        /// <summary>
        /// Draws an image into destination, its colours multiplied by color (white leaves them as they
        /// are) and its alpha by alpha. width and height give the part of the image drawn, from its top
        /// left corner; 0 draws the whole width or height.
        /// </summary>
        public static void DrawImage(Graphics g, Image image, Rectangle destination, Color color, float alpha = 1f, int width = 0, int height = 0)
        {
            ColorMatrix matrix = new ColorMatrix(new float[][]
            {
                new float[] { color.R / 255f, 0, 0, 0, 0 },
                new float[] { 0, color.G / 255f, 0, 0, 0 },
                new float[] { 0, 0, color.B / 255f, 0, 0 },
                new float[] { 0, 0, 0, color.A / 255f * alpha, 0 },
                new float[] { 0, 0, 0, 0, 1 }
            });

            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                g.DrawImage(image, destination, 0, 0, width > 0 ? width : image.Width, height > 0 ? height : image.Height,
                    GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// The layout of DrawString and MeasureString: ellipsis trims text that does not fit with "...",
        /// singleLine keeps it on one line.
        /// </summary>
        private static StringFormat GetStringFormat(StringAlignment alignment, StringAlignment lineAlignment, bool ellipsis, bool singleLine)
        {
            StringFormat format = new StringFormat();
            format.Alignment = alignment;
            format.LineAlignment = lineAlignment;
            format.Trimming = ellipsis ? StringTrimming.EllipsisCharacter : StringTrimming.None;

            if (singleLine)
            {
                format.FormatFlags |= StringFormatFlags.NoWrap;
            }

            return format;
        }

        /// <summary>
        /// The pixels GDI+ leaves below the descent of each line (the line gap), which puts text drawn
        /// centred in a box visibly above the centre.
        /// </summary>
        private static float GetLineGap(Graphics g, Font font)
        {
            FontFamily family = font.FontFamily;
            float lineSpacing = family.GetLineSpacing(font.Style);

            return (lineSpacing - family.GetCellAscent(font.Style) - family.GetCellDescent(font.Style)) * font.GetHeight(g) / lineSpacing;
        }

        /// <summary>
        /// Draws text in bounds. recenter moves it down by half the line gap so the letters, not the line,
        /// sit in the middle; a format, when given, replaces alignment, lineAlignment, ellipsis and singleLine.
        /// </summary>
        public static void DrawString(Graphics g, string text, Font font, Color color, Rectangle bounds,
            StringAlignment alignment = StringAlignment.Near, StringAlignment lineAlignment = StringAlignment.Center,
            bool ellipsis = true, bool singleLine = true, bool recenter = false, StringFormat format = null)
        {
            RectangleF layout = bounds;

            if (recenter)
            {
                layout.Y += GetLineGap(g, font) / 2;
            }

            using (SolidBrush brush = new SolidBrush(color))
            {
                if (format != null)
                {
                    g.DrawString(text, font, brush, layout, format);
                }
                else
                {
                    using (StringFormat stringFormat = GetStringFormat(alignment, lineAlignment, ellipsis, singleLine))
                    {
                        g.DrawString(text, font, brush, layout, stringFormat);
                    }
                }
            }
        }

        /// <summary>
        /// The size DrawString gives text in a box of size; with recenter the height leaves out the last
        /// line's gap.
        /// </summary>
        public static Size MeasureString(Graphics g, string text, Font font, Size size,
            StringAlignment alignment = StringAlignment.Near, StringAlignment lineAlignment = StringAlignment.Center,
            bool ellipsis = true, bool singleLine = true, bool recenter = false)
        {
            using (StringFormat format = GetStringFormat(alignment, lineAlignment, ellipsis, singleLine))
            {
                SizeF measured = g.MeasureString(text, font, size, format);

                if (recenter)
                {
                    measured.Height -= GetLineGap(g, font);
                }

                return Size.Ceiling(measured);
            }
        }

        /// <summary>
        /// A check mark of about 20 x 20 pixels from location.
        /// </summary>
        public static void DrawCheck(Graphics g, Point location, Color color)
        {
            using (Pen pen = new Pen(color, 3f))
            {
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;

                g.DrawLines(pen, new Point[]
                {
                    new Point(location.X + 4, location.Y + 11),
                    new Point(location.X + 9, location.Y + 16),
                    new Point(location.X + 18, location.Y + 5)
                });
            }
        }

        /// <summary>
        /// The "Fastest" sign: a white lightning bolt on a yellow disc filling rect. badge (drawn over a
        /// flag) rings the disc in white to set it off from the flag.
        /// </summary>
        public static void DrawLightningBolt(Graphics g, Rectangle rect, bool badge)
        {
            using (SolidBrush brush = new SolidBrush(LogoColor_Yellow))
            {
                g.FillEllipse(brush, rect);
            }

            if (badge)
            {
                using (Pen pen = new Pen(Color.White, 2f))
                {
                    g.DrawEllipse(pen, rect);
                }
            }

            Rectangle bolt = Rectangle.Inflate(rect, -rect.Width / 4, -rect.Height / 4);
            DrawImage(g, Resources.LightningBolt, bolt, Color.White);
        }

        #endregion

        #region Windows

        /// <summary>
        /// Pauses for milliseconds. On a thread with a message loop the loop keeps running, so the window
        /// still paints and answers meanwhile.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            if (Application.MessageLoop)
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                while (stopwatch.ElapsedMilliseconds < milliseconds)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            else
            {
                Thread.Sleep(milliseconds);
            }
        }

        /// <summary>
        /// Stops a window from painting while it is rearranged; null (or nothing) lets it paint again.
        /// </summary>
        public static void LockWindow(Control control = null)
        {
            if (Platform.IsWindows)
            {
                LockWindowUpdate(control != null ? control.Handle : IntPtr.Zero);
            }
            else
            {
                // No window update lock here: the rearranged window is painted once, when it is released.
                if (control == null && p_LockedControl != null && !p_LockedControl.IsDisposed)
                {
                    p_LockedControl.Invalidate(true);
                    p_LockedControl.Update();
                }
                p_LockedControl = control;
            }
        }

        /// <summary>
        /// Puts a window above the others and gives it the focus.
        /// </summary>
        public static void BringToFront(Form form)
        {
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }

        #endregion

        #region Menu images

        /// <summary>
        /// Bitmap handles (HBITMAP) of the context menu's items, set into the native menus each time it
        /// opens: the top-level items, the VPN submenu's and the antivirus submenu's.
        /// </summary>
        public static readonly Dictionary<MenuItem, IntPtr> MenuBitmaps = new Dictionary<MenuItem, IntPtr>();
        public static readonly Dictionary<MenuItem, IntPtr> VPNBitmaps = new Dictionary<MenuItem, IntPtr>();
        public static readonly Dictionary<MenuItem, IntPtr> AntivirusBitmaps = new Dictionary<MenuItem, IntPtr>();

        private static void SetImage(Dictionary<MenuItem, IntPtr> bitmaps, MenuItem menuItem, Bitmap image)
        {
            IntPtr previous;
            if (bitmaps.TryGetValue(menuItem, out previous) && Platform.IsWindows)
            {
                DeleteObject(previous);
            }

            // A fully transparent background keeps the image's alpha in the handle.
            bitmaps[menuItem] = image.GetHbitmap(Color.FromArgb(0));
        }

        public static void SetMenuImage(MenuItem menuItem, Bitmap image)
        {
            SetImage(MenuBitmaps, menuItem, image);
        }

        public static void SetVPNImage(MenuItem menuItem, Bitmap image)
        {
            SetImage(VPNBitmaps, menuItem, image);
        }

        public static void SetAntivirusImage(MenuItem menuItem, Bitmap image)
        {
            SetImage(AntivirusBitmaps, menuItem, image);
        }

        #endregion

        #region Text

        /// <summary>
        /// Something@domain.tld, without spaces.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// At least 6 characters (a sign-in check, so it asks no more than any account password has).
        /// </summary>
        public static bool IsValidPassword(string password)
        {
            return !string.IsNullOrEmpty(password) && password.Length >= 6;
        }

        public static string LeftOf(string text, string separator)
        {
            return Universal.LeftOf(text, separator, LogFile);
        }

        #endregion

        #region Network

        /// <summary>
        /// The network this machine is online through: the first connected one (the list gives the
        /// ones with a gateway first), or null when there is none.
        /// </summary>
        public static Network GetOnlineNetwork()
        {
            foreach (Network network in NetworkListManager.GetNetworks(NetworkConnectivityLevels.Connected))
            {
                return network;
            }
            return null;
        }

        #endregion

        #region VPN locations

        /// <summary>
        /// The flag of each country of VPNCountries, by country code (loaded by Initialize).
        /// </summary>
        public static readonly Dictionary<string, Bitmap> VPNFlags = new Dictionary<string, Bitmap>();

        /// <summary>
        /// The name of each country a VPN location can be in, by ISO 3166 country code; the service's
        /// locations in other countries are not listed.
        /// </summary>
        public static readonly Dictionary<string, string> VPNCountries = new Dictionary<string, string>()
        {
            { "AD", "Andorra" },
            { "AE", "United Arab Emirates" },
            { "AF", "Afghanistan" },
            { "AG", "Antigua and Barbuda" },
            { "AI", "Anguilla" },
            { "AL", "Albania" },
            { "AM", "Armenia" },
            { "AO", "Angola" },
            { "AR", "Argentina" },
            { "AT", "Austria" },
            { "AU", "Australia" },
            { "AW", "Aruba" },
            { "AZ", "Azerbaijan" },
            { "BA", "Bosnia and Herzegovina" },
            { "BB", "Barbados" },
            { "BD", "Bangladesh" },
            { "BE", "Belgium" },
            { "BF", "Burkina Faso" },
            { "BG", "Bulgaria" },
            { "BH", "Bahrain" },
            { "BI", "Burundi" },
            { "BJ", "Benin" },
            { "BL", "Saint Barthélemy" },
            { "BM", "Bermuda" },
            { "BN", "Brunei Darussalam" },
            { "BO", "Bolivia" },
            { "BQ", "Caribbean Netherlands" },
            { "BR", "Brazil" },
            { "BS", "Bahamas" },
            { "BT", "Bhutan" },
            { "BW", "Botswana" },
            { "BY", "Belarus" },
            { "BZ", "Belize" },
            { "CA", "Canada" },
            { "CC", "Cocos Islands" },
            { "CD", "DR Congo" },
            { "CF", "Central African Republic" },
            { "CG", "Congo" },
            { "CH", "Switzerland" },
            { "CK", "Cook Islands" },
            { "CL", "Chile" },
            { "CM", "Cameroon" },
            { "CN", "China" },
            { "CO", "Colombia" },
            { "CR", "Costa Rica" },
            { "CU", "Cuba" },
            { "CW", "Curaçao" },
            { "CX", "Christmas Island" },
            { "CY", "Cyprus" },
            { "CZ", "Czechia" },
            { "DE", "Germany" },
            { "DJ", "Djibouti" },
            { "DK", "Denmark" },
            { "DM", "Dominica" },
            { "DO", "Dominican Republic" },
            { "DZ", "Algeria" },
            { "EC", "Ecuador" },
            { "EE", "Estonia" },
            { "EG", "Egypt" },
            { "ER", "Eritrea" },
            { "ES", "Spain" },
            { "ET", "Ethiopia" },
            { "FI", "Finland" },
            { "FJ", "Fiji" },
            { "FK", "Falkland Islands" },
            { "FM", "Micronesia" },
            { "FO", "Faroe Islands" },
            { "FR", "France" },
            { "GA", "Gabon" },
            { "GB", "United Kingdom" },
            { "GD", "Grenada" },
            { "GE", "Georgia" },
            { "GG", "Guernsey" },
            { "GH", "Ghana" },
            { "GI", "Gibraltar" },
            { "GL", "Greenland" },
            { "GM", "Gambia" },
            { "GN", "Guinea" },
            { "GQ", "Equatorial Guinea" },
            { "GR", "Greece" },
            { "GT", "Guatemala" },
            { "GU", "Guam" },
            { "GW", "Guinea-Bissau" },
            { "GY", "Guyana" },
            { "HK", "Hong Kong" },
            { "HN", "Honduras" },
            { "HR", "Croatia" },
            { "HT", "Haiti" },
            { "HU", "Hungary" },
            { "ID", "Indonesia" },
            { "IE", "Ireland" },
            { "IL", "Israel" },
            { "IM", "Isle of Man" },
            { "IN", "India" },
            { "IO", "British Indian Ocean Territory" },
            { "IQ", "Iraq" },
            { "IR", "Iran" },
            { "IS", "Iceland" },
            { "IT", "Italy" },
            { "JE", "Jersey" },
            { "JM", "Jamaica" },
            { "JO", "Jordan" },
            { "JP", "Japan" },
            { "KE", "Kenya" },
            { "KG", "Kyrgyzstan" },
            { "KH", "Cambodia" },
            { "KI", "Kiribati" },
            { "KM", "Comoros" },
            { "KN", "Saint Kitts and Nevis" },
            { "KR", "South Korea" },
            { "KW", "Kuwait" },
            { "KY", "Cayman Islands" },
            { "KZ", "Kazakhstan" },
            { "LA", "Laos" },
            { "LB", "Lebanon" },
            { "LC", "Saint Lucia" },
            { "LI", "Liechtenstein" },
            { "LK", "Sri Lanka" },
            { "LR", "Liberia" },
            { "LS", "Lesotho" },
            { "LT", "Lithuania" },
            { "LU", "Luxembourg" },
            { "LV", "Latvia" },
            { "LY", "Libya" },
            { "MA", "Morocco" },
            { "MC", "Monaco" },
            { "MD", "Moldova" },
            { "ME", "Montenegro" },
            { "MG", "Madagascar" },
            { "MH", "Marshall Islands" },
            { "ML", "Mali" },
            { "MM", "Myanmar" },
            { "MN", "Mongolia" },
            { "MO", "Macao" },
            { "MP", "Northern Mariana Islands" },
            { "MQ", "Martinique" },
            { "MR", "Mauritania" },
            { "MS", "Montserrat" },
            { "MT", "Malta" },
            { "MU", "Mauritius" },
            { "MV", "Maldives" },
            { "MW", "Malawi" },
            { "MX", "Mexico" },
            { "MY", "Malaysia" },
            { "MZ", "Mozambique" },
            { "NA", "Namibia" },
            { "NE", "Niger" },
            { "NF", "Norfolk Island" },
            { "NG", "Nigeria" },
            { "NI", "Nicaragua" },
            { "NL", "Netherlands" },
            { "NO", "Norway" },
            { "NP", "Nepal" },
            { "NR", "Nauru" },
            { "NU", "Niue" },
            { "NZ", "New Zealand" },
            { "OM", "Oman" },
            { "PA", "Panama" },
            { "PE", "Peru" },
            { "PF", "French Polynesia" },
            { "PG", "Papua New Guinea" },
            { "PH", "Philippines" },
            { "PK", "Pakistan" },
            { "PL", "Poland" },
            { "PN", "Pitcairn" },
            { "PR", "Puerto Rico" },
            { "PS", "Palestine" },
            { "PT", "Portugal" },
            { "PW", "Palau" },
            { "PY", "Paraguay" },
            { "QA", "Qatar" },
            { "RO", "Romania" },
            { "RS", "Serbia" },
            { "RU", "Russia" },
            { "RW", "Rwanda" },
            { "SA", "Saudi Arabia" },
            { "SB", "Solomon Islands" },
            { "SC", "Seychelles" },
            { "SD", "Sudan" },
            { "SE", "Sweden" },
            { "SG", "Singapore" },
            { "SI", "Slovenia" },
            { "SK", "Slovakia" },
            { "SL", "Sierra Leone" },
            { "SM", "San Marino" },
            { "SN", "Senegal" },
            { "SO", "Somalia" },
            { "SR", "Suriname" },
            { "ST", "Sao Tome and Principe" },
            { "SV", "El Salvador" },
            { "SX", "Sint Maarten" },
            { "SY", "Syria" },
            { "TC", "Turks and Caicos Islands" },
            { "TD", "Chad" },
            { "TG", "Togo" },
            { "TH", "Thailand" },
            { "TJ", "Tajikistan" },
            { "TK", "Tokelau" },
            { "TM", "Turkmenistan" },
            { "TN", "Tunisia" },
            { "TO", "Tonga" },
            { "TR", "Turkey" },
            { "TT", "Trinidad and Tobago" },
            { "TV", "Tuvalu" },
            { "TW", "Taiwan" },
            { "TZ", "Tanzania" },
            { "UA", "Ukraine" },
            { "UG", "Uganda" },
            { "US", "United States" },
            { "UY", "Uruguay" },
            { "UZ", "Uzbekistan" },
            { "VC", "Saint Vincent and the Grenadines" },
            { "VE", "Venezuela" },
            { "VG", "British Virgin Islands" },
            { "VI", "U.S. Virgin Islands" },
            { "VN", "Vietnam" },
            { "VU", "Vanuatu" },
            { "WS", "Samoa" },
            { "YE", "Yemen" },
            { "ZA", "South Africa" },
            { "ZM", "Zambia" },
            { "ZW", "Zimbabwe" },
        };

        #endregion
    }
}
