/*
 * Animates the notification-area icon, the Windows taskbar overlay icon and an overlay image on
 * the threats button, advancing one frame per call to the parameterless UpdateIcons. That method
 * steps one of two frame counters through 1 to 16. It picks icons from Resources by the VPN
 * connection state and by which panels are visible, then hands them to the seven-argument
 * overload. The overload applies them to p_IconMain, the taskbar and p_ButtonThreats, then
 * invalidates the control. A non-negative p_IconFrame selects the green/yellow connection
 * animation; a negative one selects the p_LoadingFrame sequence. Each frame also copies the tray
 * text into the parent form's title.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Methods - Private

        /// <summary>
        /// Advances the animation by one frame and is meant to be called repeatedly. A null tray
        /// icon passed to the overload leaves the current tray icon in place. So even frames only
        /// change the overlay, while odd frames change both tray icon and overlay.
        /// </summary>
        private void UpdateIcons()
        {
            try
            {
                // Every path depends on a live p_IconMain: once it is null or disposed, calls do
                // nothing at all, and neither frame counter advances.
                if(p_IconMain != null && !p_IconMain.IsDisposed)
                {
                    // p_IconFrame is both mode flag and frame counter. Zero or more runs the
                    // connection animation, and a negative value, set elsewhere, switches to the
                    // loading branch below.
                    if(p_IconFrame >= 0)
                    {
                        p_IconFrame++;

                        // Wraps after 16, so the counter cycles 1..16 and never returns to 0; e.g.
                        // 16 becomes 17 and is reset to 1, and a starting value of 0 becomes 1 on
                        // the first call.
                        if(p_IconFrame > 16)
                        {
                            p_IconFrame = 1;
                        }
                        
                        // The window title mirrors the tray text only when this control's direct
                        // parent is a Form; inside any other container the cast yields null and
                        // the title is left alone.
                        Form formForm = this.Parent as Form;

                        if(formForm != null)
                        {
                            formForm.Text = p_IconMain.Text;
                        }
                        
                        // For odd frames the tray icon index is (n+1)/2, e.g. frame 5 gives
                        // TrayIcon_Green3 with Overlay_Green5 when connected. Connected is read on
                        // every frame, so a state change switches colour mid-cycle. The third
                        // argument is null in every case, which clears the threats button overlay.
                        switch(p_IconFrame)
                        {
                            case 1:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green1 : Resources.TrayIcon_Yellow1), (p_VPNStatus.Connected ? Resources.Overlay_Green1 : Resources.Overlay_Yellow1), null);
                                break;

                            case 2:
                                // Even frames pass a null tray icon, so the tray keeps the icon
                                // from the previous odd frame and only the taskbar overlay
                                // advances.
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green2 : Resources.Overlay_Yellow2), null);
                                break;

                            case 3:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green2 : Resources.TrayIcon_Yellow2), (p_VPNStatus.Connected ? Resources.Overlay_Green3 : Resources.Overlay_Yellow3), null);
                                break;

                            case 4:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green4 : Resources.Overlay_Yellow4), null);
                                break;

                            case 5:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green3 : Resources.TrayIcon_Yellow3), (p_VPNStatus.Connected ? Resources.Overlay_Green5 : Resources.Overlay_Yellow5), null);
                                break;

                            case 6:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green6 : Resources.Overlay_Yellow6), null);
                                break;

                            case 7:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green4 : Resources.TrayIcon_Yellow4), (p_VPNStatus.Connected ? Resources.Overlay_Green7 : Resources.Overlay_Yellow7), null);
                                break;

                            case 8:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green8 : Resources.Overlay_Yellow8), null);
                                break;

                            case 9:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green5 : Resources.TrayIcon_Yellow5), (p_VPNStatus.Connected ? Resources.Overlay_Green9 : Resources.Overlay_Yellow9), null);
                                break;

                            case 10:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green10 : Resources.Overlay_Yellow10), null);
                                break;

                            case 11:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green6 : Resources.TrayIcon_Yellow6), (p_VPNStatus.Connected ? Resources.Overlay_Green11 : Resources.Overlay_Yellow11), null);
                                break;

                            case 12:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green12 : Resources.Overlay_Yellow12), null);
                                break;

                            case 13:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green7 : Resources.TrayIcon_Yellow7), (p_VPNStatus.Connected ? Resources.Overlay_Green13 : Resources.Overlay_Yellow13), null);
                                break;

                            case 14:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green14 : Resources.Overlay_Yellow14), null);
                                break;

                            case 15:
                                UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green8 : Resources.TrayIcon_Yellow8), (p_VPNStatus.Connected ? Resources.Overlay_Green14 : Resources.Overlay_Yellow14), null);
                                break;

                            case 16:
                                UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green16 : Resources.Overlay_Yellow16), null);
                                break;

                            // Not reached in practice, since the wrap above keeps the counter
                            // within 1..16.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Loading branch: a separate counter with the same 1..16 wrap, so this
                        // sequence and the connection animation each keep their own position.
                        p_LoadingFrame++;

                        if(p_LoadingFrame > 16)
                        {
                            p_LoadingFrame = 1;
                        }

                        Form formForm = this.Parent as Form;

                        if(formForm != null)
                        {
                            formForm.Text = p_IconMain.Text;
                        }
                        
                        // Three sub-modes are checked in priority order on every frame. A visible
                        // p_PanelScan gives the yellow animation plus Loading_White_n on the
                        // threats button; otherwise PanelsVisible gives a gray animation;
                        // otherwise static green or yellow icons are used. Only the scan sub-mode
                        // passes a bitmap, so leaving it clears the button overlay on the next
                        // frame.
                        switch(p_LoadingFrame)
                        {
                            case 1:
                                // The null check comes first so a scan panel that does not exist
                                // yet falls through to the other sub-modes instead of throwing.
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    // Scan frame n pairs Overlay_Yellow and Loading_White with the
                                    // same index, and odd frames also set
                                    // TrayIcon_Yellow((n+1)/2), e.g. frame 9 uses
                                    // TrayIcon_Yellow5.
                                    UpdateIcons(Resources.TrayIcon_Yellow1, Resources.Overlay_Yellow1, Resources.Loading_White_1);
                                }
                                else if(PanelsVisible)
                                {
                                    // The gray sub-mode animates tray and overlay on the same
                                    // schedule as the connection branch but ignores the connection
                                    // state.
                                    UpdateIcons(Resources.TrayIcon_Gray1, Resources.Overlay_Gray1, null);
                                }
                                else
                                {
                                    // Non-animated fallback using the unnumbered green or yellow
                                    // icons. They are reassigned on odd frames so a connection
                                    // change shows within two frames.
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 2:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    // Even scan frames keep the tray icon and advance only the
                                    // overlay and the loading bitmap.
                                    UpdateIcons(null, Resources.Overlay_Yellow2, Resources.Loading_White_2);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray2, null);
                                }
                                else
                                {
                                    // On even frames the static sub-mode re-sets only the overlay,
                                    // keeping the taskbar in step with the connection state.
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 3:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow2, Resources.Overlay_Yellow3, Resources.Loading_White_3);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray2, Resources.Overlay_Gray3, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 4:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow4, Resources.Loading_White_4);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray4, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 5:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow3, Resources.Overlay_Yellow5, Resources.Loading_White_5);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray3, Resources.Overlay_Gray5, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 6:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow6, Resources.Loading_White_6);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray6, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                             case 7:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow4, Resources.Overlay_Yellow7, Resources.Loading_White_7);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray4, Resources.Overlay_Gray7, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 8:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow8, Resources.Loading_White_8);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray8, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 9:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow5, Resources.Overlay_Yellow9, Resources.Loading_White_9);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray5, Resources.Overlay_Gray9, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 10:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow10, Resources.Loading_White_10);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray10, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 11:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow6, Resources.Overlay_Yellow11, Resources.Loading_White_11);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray6, Resources.Overlay_Gray11, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 12:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow12, Resources.Loading_White_12);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray12, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 13:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow7, Resources.Overlay_Yellow13, Resources.Loading_White_13);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray7, Resources.Overlay_Gray13, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 14:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow14, Resources.Loading_White_14);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray14, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }

                                break;

                            case 15:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Yellow8, Resources.Overlay_Yellow14, Resources.Loading_White_15);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(Resources.TrayIcon_Gray8, Resources.Overlay_Gray15, null);
                                }
                                else
                                {
                                    UpdateIcons((p_VPNStatus.Connected ? Resources.TrayIcon_Green : Resources.TrayIcon_Yellow), (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            case 16:
                                if(p_PanelScan != null && p_PanelScan.Visible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Yellow16, Resources.Loading_White_16);
                                }
                                else if(PanelsVisible)
                                {
                                    UpdateIcons(null, Resources.Overlay_Gray16, null);
                                }
                                else
                                {
                                    UpdateIcons(null, (p_VPNStatus.Connected ? Resources.Overlay_Green : Resources.Overlay_Yellow), null);
                                }
                                
                                break;

                            // Not reached in practice, since the wrap above keeps the counter
                            // within 1..16.
                            default:
                                break;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // Exceptions from the frame logic are logged instead of being rethrown. A failure
                // after the counter increment leaves the counter advanced, so the next call
                // carries on from the following frame.
                Global.LogEvent(GetType(), e, false, true, true, nameof(UpdateIcons));
            }
        }

        /// <summary>
        /// Applies one frame: the tray icon with optional tag and text, the taskbar overlay, and
        /// the threats button overlay, then invalidates. Null icon arguments leave those icons
        /// unchanged, but a null overlayImage clears the button overlay. Tag and text are written
        /// only when trayIcon is non-null and their update flag is true, so a tag passed with a
        /// null icon has no effect. Every exception is swallowed without logging.
        /// </summary>
        private void UpdateIcons(Icon trayIcon, Icon overlayIcon, Bitmap overlayImage, object tag = null, string text = "", bool updateTag = false, bool updateText = false)
        {
            try
            {
                // Tray and taskbar updates are skipped for a missing or disposed p_IconMain, but
                // the threats button overlay below is still set or cleared.
                if(p_IconMain != null && !p_IconMain.IsDisposed)
                {
                    if(trayIcon != null)
                    {
                        p_IconMain.Icon = trayIcon;

                        if(updateTag)
                        {
                            p_IconMain.Tag = tag;
                        }

                        if(updateText)
                        {
                            p_IconMain.Text = text;
                        }
                    }

                    // The taskbar overlay is applied only on Windows with a non-empty tray text,
                    // which is reused as the overlay's description. Text written by updateText
                    // above already counts here, so one call can set both text and overlay.
                    if(Platform.IsWindows && !String.IsNullOrEmpty(p_IconMain.Text) && overlayIcon != null)
                    {
                        Microsoft.WindowsAPICodePack.Taskbar.TaskbarManager.Instance.SetOverlayIcon(overlayIcon, p_IconMain.Text);
                    }
                }

                // Tag.Equals(true) holds only when Tag is a boxed bool true; any other value, such
                // as the string "True", clears the overlay. A null Tag throws, and the empty catch
                // then ends the call before Invalidate.
                if(p_ButtonThreats.Tag.Equals(true) && overlayImage != null)
                {
                    p_ButtonThreats.Overlay = overlayImage;
                }
                else
                {
                    p_ButtonThreats.Overlay = null;
                }
                
                // Invalidates this control after the frame is applied; this is skipped whenever
                // any step above throws.
                Invalidate();
            }
            catch { }
        }

        #endregion
    }
}
