/*
 * Mirrors one motor controller's configuration and live status, held in the shared `info` object,
 * into the controls of this WPF user control, and turns the user's edits into text commands sent
 * through `info.sendCommand`. An outside caller drives `update()`, which first sets visibility
 * from `info.devInfo` and whether parameters can be edited from `info.isCfg`, and then, only while
 * the control is visible, refreshes every status and parameter widget. Most `update_*` methods
 * compare a private cached copy with the value in `info` and touch the widget only when the two
 * differ. The edit handlers parse and range-check the text or selection, report rejects through
 * the static `statusString`/`statusMode` pair and send a command only for a real change. They then
 * write the accepted value to the widget, the cache and `info`, so the next `update()` pass sees
 * nothing to redraw. `info` must be assigned before `update()` or most handlers run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.IO.Ports;
using System.Media;
using System.Windows.Media;

namespace GARVETOR
{
    public partial class garvetor_configurator : UserControl
    {
        /// <summary>
        /// Backing field for `CID`; nothing in this class reads it besides the property getter.
        /// </summary>
        private int _CID = 0;
        /// <summary>
        /// Every assignment re-runs the visibility changes below, even when the value is the same.
        /// The value therefore decides which baud-rate choices and parameter rows are shown.
        /// </summary>
        public int CID
        {
            get
            {
                return this._CID;
            }
            set
            {
                // The value is stored before the branch, so the getter reflects the new value even
                // though only the widgets change below.
                _CID = value;
                if (_CID != 0x00)
                {
                    // The label shows the value in decimal with a leading hash, for example 3
                    // becomes "#3".
                    garvetor_cid.Text = "#" + _CID;
                    param_bdr_2400.Visibility = System.Windows.Visibility.Visible;
                    param_bdr_4800.Visibility = System.Windows.Visibility.Visible;
                    param_bdr_460800.Visibility = System.Windows.Visibility.Collapsed; //msw2 up only support 2400 an 4800 bdr
                    param_bdr_921600.Visibility = System.Windows.Visibility.Collapsed;

                    param_item_pas.Visibility = Visibility.Collapsed;//not useful for the protocol "msw2 up"
                    param_item_res.Visibility = Visibility.Collapsed;//not useful for the protocol "msw2 up"
                }
                else
                {
                    // A zero value hides the cid row and swaps the offered baud rates to the two
                    // high ones.
                    param_item_cid.Visibility = System.Windows.Visibility.Collapsed;
                    param_bdr_2400.Visibility = System.Windows.Visibility.Collapsed;
                    param_bdr_4800.Visibility = System.Windows.Visibility.Collapsed;
                    param_bdr_460800.Visibility = System.Windows.Visibility.Visible;
                    param_bdr_921600.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shared model of the connected device. Its fields are read by the update methods and
        /// written by the edit handlers. It must be set before `update()`, `update_demo()`,
        /// `addDemoNode()` or any handler that dereferences it without a null check.
        /// </summary>
        public garvetor_information info { get; set; }

        private List<String> cmdList = new List<String>();
        

        //params
        private UInt32 bdr = 2400;
        /// <summary>
        /// These fields, together with bdr above, cache the value last written to each widget.
        /// Because a widget is written only when `info` differs from its cache, the widget keeps
        /// its XAML content if `info` starts out equal to one of these initial values (for example
        /// mcs 5, acc 12000 or res 1000). It then stays that way until the value actually changes.
        /// </summary>
        private UInt32 cid = 1;
        private UInt32 mcs = 5;
        private float spd = 0.0f;
        private float acc = 12000.0f;
        private float dec = 0.0f;
        private float cra = 0.0f;
        private float crn = 0.0f;
        private float crh = 0.0f;
        private UInt32 s1f = 0x00;
        private UInt32 s1r = 0x00;
        private UInt32 s2f = 0x00;
        private UInt32 s2r = 0x00;
        private UInt32 s3f = 0x00;
        private UInt32 s3r = 0x00;
        private UInt32 zmd = 0x00;
        private UInt32 osv = 0x00;
        private UInt32 snr = 0x00;
        private float zsd = 0;
        private int zsp = 0x0;
        private UInt32 dmd = 0x00;
        private UInt32 dar = 0x0;
        private UInt32 pas = 0x00;
        private UInt32 res = 1000;
        private float ang = 1.8f;
        private int rpm = 60;
        private float rds = 1.0f;
        //status
        private float curSpd = 0.0f;
        /// <summary>
        /// The status caches work the same way. curSpd, curPos and targetPos hold the last values
        /// shown in their text boxes.
        /// </summary>
        private int curPos = 0;
        /// <summary>
        /// The previous status bit mask. `update_status` compares it bit by bit with `info.status`
        /// to find which flags flipped, and only replaces it once all flags are repainted.
        /// </summary>
        private UInt32 status = 0x0;
        private int targetPos = 0;
        
        /// <summary>
        /// The three brushes are built once and shared by all the flag borders. "Wrong" marks the
        /// error bits, "enable" marks set bits and "disable" marks cleared bits.
        /// </summary>
        SolidColorBrush flag_color_wrong = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF700000"));
        SolidColorBrush flag_color_disable = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFD0D0D0"));
        SolidColorBrush flag_color_enable = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF007000"));


        /// <summary>
        /// Only builds the XAML tree. `info` is still null here and has to be supplied by the owner
        /// before the first `update()`.
        /// </summary>
        public garvetor_configurator()
        {
            InitializeComponent();
        }

        
        public void update_visible()
        {
            // The device text box doubles as the change detector: the branch runs only when
            // `info.devInfo` differs from what is currently displayed.
            if (!this.garvetor_devinfo.Text.Equals(info.devInfo))
            {
                // string.Equals(null) is false, so while devInfo stays null this branch runs on
                // every pass. Each pass collapses the control again and calls `info.reset()`
                // again.
                if (info.devInfo == null)
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                    garvetor_devinfo.Text = "";

                    // Clearing isCfg after the reset makes `update_cfg_res` disable the parameter
                    // expander and the save button for a device that is gone.
                    info.reset();
                    info.isCfg = false;
                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                    garvetor_devinfo.Text = info.devInfo;

                    // The "cfg" request is only issued in normal command mode; in other modes the
                    // control is shown without asking for the configuration.
                    if (garvetor_information.cmdMode == garvetor_information.CMD_MODE_NORMAL)
                    {
                        // The "cfg" command is sent on every new device string. isCfg is then
                        // forced false, so the parameters stay locked until something sets it true
                        // again.
                        info.sendCommand("cfg");
                        info.isCfg = false;
                    }
                }
            }
        }
        //update read-only resource
        public void update_cfg_res()
        {
            // The expander state serves as the cached value, so both controls are toggled
            // together, and only when `info.isCfg` actually changes.
            if (expander_parameters.IsEnabled != info.isCfg)
            {
                expander_parameters.IsEnabled = info.isCfg;
                btn_sav.IsEnabled = info.isCfg;
            }
        }

        //update params
        public void update_bdr()
        {
            // This is the pattern most update methods follow: compare the cache with `info`, and
            // only on a difference copy the value and rewrite the widget. The cache and `info`
            // being equal is what stops a user's just-committed edit from being overwritten.
            if (bdr != info.bdr)
            {
                bdr = info.bdr;
                // The "d" format gives plain decimal digits, for example 115200 becomes "115200".
                param_bdr.Text = "" + bdr.ToString("d");
            }
        }
        public void update_cid()
        {
            // The cid selector is only synced in RS485 mode; in other modes both the cache and the
            // selection keep their last values.
            if(garvetor_information.commMode== garvetor_information.GARVETOR_COMM_MODE_RS485)
            {
                if (cid != info.cid)
                {
                    cid = info.cid;
                    // Device ids start at 1 and combo indexes at 0. The cast happens before the
                    // subtraction, so cid 3 selects index 2 and cid 0 gives -1, which leaves the
                    // ComboBox with no selection.
                    param_cid.SelectedIndex = (int)cid-1;
                }
            }
        }
        public void update_mcs()
        {
            if (mcs != info.mcs)
            {
                mcs = info.mcs;
                // The microstep value is used directly as the item index, so mcs 5 selects the
                // sixth entry.
                param_mcs.SelectedIndex = (int)mcs;
            }
        }
        public void update_spd()
        {
            if (spd != info.spd)
            {
                spd = info.spd;
                // "f0" rounds to a whole number for display, for example 1234.6 is shown as
                // "1235"; the cache keeps the unrounded float.
                param_spd.Text = "" + spd.ToString("f0");
            }
        }
        public void update_acc()
        {
            if (acc != info.acc)
            {
                acc = info.acc;
                param_acc.Text = "" + acc.ToString("f0");
            }
        }
        public void update_dec()
        {
            if (dec != info.dec)
            {
                dec = info.dec;
                param_dec.Text = "" + dec.ToString("f0");
            }
        }
        public void update_cra()
        {
            if (cra != info.cra)
            {
                cra = info.cra;
                // The three current values are shown with one decimal place, for example 1.25 is
                // shown as "1.3" under the usual rounding.
                param_cra.Text = "" + cra.ToString("f1");
            }
        }
        public void update_crn()
        {
            if (crn != info.crn)
            {
                crn = info.crn;
                param_crn.Text = "" + crn.ToString("f1");
            }
        }
        public void update_crh()
        {
            if (crh != info.crh)
            {
                crh = info.crh;
                param_crh.Text = "" + crh.ToString("f1");
            }
        }
        public void update_s1f()
        {
            if (s1f != info.s1f)
            {
                s1f = info.s1f;
                // Switch settings map straight to combo indexes, with raw value n selecting item
                // n. The same holds for the other s*, zmd, osv, snr, dmd and pas selectors below.
                param_s1f.SelectedIndex = (int)s1f;
            }
        }
        public void update_s1r()
        {
            if (s1r != info.s1r)
            {
                s1r = info.s1r;
                param_s1r.SelectedIndex = (int)s1r;
            }
        }
        public void update_s2f()
        {
            if (s2f != info.s2f)
            {
                s2f = info.s2f;
                param_s2f.SelectedIndex = (int)s2f;
            }
        }
        public void update_s2r()
        {
            if (s2r != info.s2r)
            {
                s2r = info.s2r;
                param_s2r.SelectedIndex = (int)s2r;
            }
        }
        public void update_s3f()
        {
            if (s3f != info.s3f)
            {
                s3f = info.s3f;
                param_s3f.SelectedIndex = (int)s3f;
            }
        }
        public void update_s3r()
        {
            if (s3r != info.s3r)
            {
                s3r = info.s3r;
                param_s3r.SelectedIndex = (int)s3r;
            }
        }
        public void update_zmd()
        {
            if (zmd != info.zmd)
            {
                zmd = info.zmd;
                param_zmd.SelectedIndex = (int)zmd;
            }
        }
        public void update_osv()
        {
            if (osv != info.osv)
            {
                osv = info.osv;
                param_osv.SelectedIndex = (int)osv;
            }
        }
        public void update_snr()
        {
            if (snr != info.snr)
            {
                snr = info.snr;
                param_snr.SelectedIndex = (int)snr;
            }
        }
        public void update_zsd()
        {
            if (zsd != info.zsd)
            {
                zsd = info.zsd;
                param_zsd.Text = "" + zsd.ToString("f0");
            }
        }
        public void update_zsp()
        {
            if (zsp != info.zsp)
            {
                zsp = info.zsp;
                // zsp is a signed int, so negative positions display with a leading minus sign.
                param_zsp.Text = "" + zsp.ToString("d");
            }
        }
        public void update_dmd()
        {
            if (dmd != info.dmd)
            {
                dmd = info.dmd;
                param_dmd.SelectedIndex = (int)dmd;
            }
        }
        public void update_dar()
        {
            if (dar != info.dar)
            {
                dar = info.dar;
                // dar is unsigned, so the text is always non-negative digits.
                param_dar.Text = "" + dar.ToString("d");
            }
        }
        public void update_pas()
        {
            if (pas != info.pas)
            {
                pas = info.pas;
                param_pas.SelectedIndex = (int)pas;
            }
        }
        public void update_res()
        {
            if(res != info.res)
            {
                res = info.res;
                // res is shown as a plain integer, for example 1000 as "1000".
                param_res.Text = "" + res.ToString("d");
            }
        }
        public void update_ang()
        {
            if(ang != info.ang)
            {
                ang = info.ang;
                // "f" uses the culture's default number of decimal places, which is two for common
                // cultures, so 1.8 is shown as "1.80".
                param_ang.Text = "" + ang.ToString("f");
            }
        }
        public void update_rpm()
        {
            if(rpm != info.rpm)
            {
                rpm = info.rpm;
                param_rpm.Text = "" + rpm.ToString("d");
            }
        }
        public void update_rds()
        {
            if(rds != info.rds)
            {
                rds = info.rds;
                // rds uses the same "f" format as ang, for example -2.5 becomes "-2.50".
                param_rds.Text = "" + rds.ToString("f");
            }
        }

        //update status
        public void update_cur_spd()
        {
            if (curSpd != info.curSpd)
            {
                curSpd = info.curSpd;
                // The live speed is shown rounded to a whole number without the "" prefix the
                // other methods use; the result is the same string.
                garvetor_speed.Text = curSpd.ToString("f0");
            }
        }
        public void update_cur_pos()
        {
            if (curPos != info.curPos)
            {
                curPos = info.curPos;
                // The live position is shown as signed decimal digits.
                garvetor_position.Text = "" + curPos.ToString("d");
            }
        }
        public void update_status()
        {
            // Comparing the whole mask first skips all the per-bit work when nothing changed.
            if (status != info.status)
            {
                // Each block repaints one flag only if its bit changed. For example, if the old
                // mask had only S1 set and the new one has S2 and FLT set, S1 turns grey while S2
                // and FLT turn green, and the other flags are left untouched.
                if ((status & garvetor_information.GARVETOR_STATUS_S1) != (info.status & garvetor_information.GARVETOR_STATUS_S1))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_S1) == garvetor_information.GARVETOR_STATUS_S1)
                        garvetor_flag_s1.Background = flag_color_enable;
                    else
                        garvetor_flag_s1.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_S2) != (info.status & garvetor_information.GARVETOR_STATUS_S2))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_S2) == garvetor_information.GARVETOR_STATUS_S2)
                        garvetor_flag_s2.Background = flag_color_enable;
                    else
                        garvetor_flag_s2.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_S3) != (info.status & garvetor_information.GARVETOR_STATUS_S3))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_S3) == garvetor_information.GARVETOR_STATUS_S3)
                        garvetor_flag_s3.Background = flag_color_enable;
                    else
                        garvetor_flag_s3.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_S4) != (info.status & garvetor_information.GARVETOR_STATUS_S4))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_S4) == garvetor_information.GARVETOR_STATUS_S4)
                        garvetor_flag_s4.Background = flag_color_enable;
                    else
                        garvetor_flag_s4.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_POS) != (info.status & garvetor_information.GARVETOR_STATUS_POS))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_POS) == garvetor_information.GARVETOR_STATUS_POS)
                        garvetor_flag_pos.Background = flag_color_enable;
                    else
                        garvetor_flag_pos.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_SPD) != (info.status & garvetor_information.GARVETOR_STATUS_SPD))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_SPD) == garvetor_information.GARVETOR_STATUS_SPD)
                        garvetor_flag_spd.Background = flag_color_enable;
                    else
                        garvetor_flag_spd.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_FLT) != (info.status & garvetor_information.GARVETOR_STATUS_FLT))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_FLT) == garvetor_information.GARVETOR_STATUS_FLT)
                        garvetor_flag_flt.Background = flag_color_enable;
                    else
                        garvetor_flag_flt.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_ORG) != (info.status & garvetor_information.GARVETOR_STATUS_ORG))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_ORG) == garvetor_information.GARVETOR_STATUS_ORG)
                        garvetor_flag_org.Background = flag_color_enable;
                    else
                        garvetor_flag_org.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_STP) != (info.status & garvetor_information.GARVETOR_STATUS_STP))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_STP) == garvetor_information.GARVETOR_STATUS_STP)
                        garvetor_flag_stp.Background = flag_color_enable;
                    else
                        garvetor_flag_stp.Background = flag_color_disable;
                }
                // The wrong-command flag uses the red "wrong" brush rather than green when set, as
                // does the flash-error flag below.
                if ((status & garvetor_information.GARVETOR_STATUS_WRONG_CMD) != (info.status & garvetor_information.GARVETOR_STATUS_WRONG_CMD))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_WRONG_CMD) == garvetor_information.GARVETOR_STATUS_WRONG_CMD)
                        garvetor_flag_wrg_cmd.Background = flag_color_wrong;
                    else
                        garvetor_flag_wrg_cmd.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_FLASH_ERR) != (info.status & garvetor_information.GARVETOR_STATUS_FLASH_ERR))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_FLASH_ERR) == garvetor_information.GARVETOR_STATUS_FLASH_ERR)
                        garvetor_flag_flash_err.Background = flag_color_wrong;
                    else
                        garvetor_flag_flash_err.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_DEMO) != (info.status & garvetor_information.GARVETOR_STATUS_DEMO))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_DEMO) == garvetor_information.GARVETOR_STATUS_DEMO)
                        garvetor_flag_demo.Background = flag_color_enable;
                    else
                        garvetor_flag_demo.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_HIGH_SPEED) != (info.status & garvetor_information.GARVETOR_STATUS_HIGH_SPEED))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_HIGH_SPEED) == garvetor_information.GARVETOR_STATUS_HIGH_SPEED)
                        garvetor_flag_hs.Background = flag_color_enable;
                    else
                        garvetor_flag_hs.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_POWER) != (info.status & garvetor_information.GARVETOR_STATUS_POWER))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_POWER) == garvetor_information.GARVETOR_STATUS_POWER)
                        garvetor_flag_pwr.Background = flag_color_enable;
                    else
                        garvetor_flag_pwr.Background = flag_color_disable;
                }
                if ((status & garvetor_information.GARVETOR_STATUS_ZERO) != (info.status & garvetor_information.GARVETOR_STATUS_ZERO))
                {
                    if ((info.status & garvetor_information.GARVETOR_STATUS_ZERO) == garvetor_information.GARVETOR_STATUS_ZERO)
                        garvetor_flag_zero.Background = flag_color_enable;
                    else
                        garvetor_flag_zero.Background = flag_color_disable;
                }

                // The mask is stored only after every comparison above, because each block needs
                // the old mask to find its flipped bit.
                status = info.status;
            }
        }
        public void update_target_pos()
        {
            // The target box follows `info.targetPos`, which `change_target_pos` also writes, so
            // user edits and device values share one path.
            if (targetPos != info.targetPos)
            {
                targetPos = info.targetPos;
                ctrl_target_pos.Text = "" + targetPos.ToString("d");
            }
        }        

        public void update_demo()
        {
            // Each of the 16 demo nodes refreshes itself on every pass, without any change check
            // here; the count matches the 16 nodes `addDemoNode` puts in the list.
            for (int i = 0; i < 16; i++)
            {
                info.get_demo_node(i).update();
            }
        }

        //update Layout
        public void update()
        {           
            // Visibility and the editable state are handled first, so a device that has just
            // disappeared is hidden before any widget refresh would read its reset values.
            update_visible();
            update_cfg_res();

            // While collapsed, no status or parameter widget is refreshed. The caches keep their
            // old values until the control becomes visible again, and the first visible pass then
            // rewrites every field that differs.
            if(this.Visibility == System.Windows.Visibility.Visible)                
            {
                //update status
                update_cur_spd();
                update_cur_pos();
                update_status();
                update_target_pos();

                // update cfg
                update_bdr();
                update_cid();
                update_mcs();
                update_spd();
                update_acc();
                update_dec();
                update_cra();
                update_crn();
                update_crh();
                update_s1f();
                update_s1r();
                update_s2f();
                update_s2r();
                update_s3f();
                update_s3r();
                update_zmd();
                update_osv();
                update_snr();
                update_zsd();
                update_zsp();
                update_dmd();
                update_dar();
                update_pas();
                update_res();
                update_ang();
                update_rpm();
                update_rds();

                update_demo();
            }
        }


        //用户控件加载后
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The control starts hidden; `update_visible` shows it once `info.devInfo` becomes
            // non-null.
            this.Visibility = System.Windows.Visibility.Collapsed;
        }

        //用户控件将被卸载时
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void ctrl_target_pos_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus commits the typed target, as Return does in the KeyDown handler below.
            change_target_pos();
        }

        private void ctrl_target_pos_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_target_pos();
            }
        }

        /// <summary>
        /// Parses and range-checks the target box and stores the result in `info.targetPos` only.
        /// No command is sent here; `btn_pos_Click` sends the move. Bad text falls back to the
        /// current `info.targetPos`.
        /// </summary>
        private void change_target_pos()
        {
            int temp = info.targetPos;
            String statusMsg = null;

            try
            {
                // Text outside the Int32 range, such as "3000000000", makes Parse throw and lands
                // in the catch branch with the first message.
                temp = Int32.Parse(ctrl_target_pos.Text);
            }
            catch
            {
                temp = info.targetPos;
                statusMsg = "error, valid position range is (-2000000000, 2000000000).";
            }
            finally
            {
                // This check still catches text that parses but exceeds the limit, for example
                // "2100000000", which is within Int32 but over 2000000000. Exactly ±2000000000 is
                // accepted.
                if (temp > 2000000000 || temp < (-2000000000))
                {
                    temp = info.targetPos;
                    statusMsg = "invalid target position, valid position range is (-2000000000, 2000000000).";
                }

                // The box is rewritten with the accepted value, so rejected or oddly formatted
                // text such as "+05" is replaced by the stored number ("5").
                ctrl_target_pos.Text = "" + temp.ToString("d");


                if (statusMsg != null)
                {
                    // Reject messages go through static fields shared by all instances; switching
                    // statusMode to the string mode goes with every message.
                    garvetor_information.statusString = statusMsg;
                    garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
                }

                if (info.targetPos != temp)
                {
                    // Setting the local cache at the same time keeps `update_target_pos` from
                    // seeing a change and rewriting the box.
                    targetPos = info.targetPos = temp;
                }
            }
        }

        private void param_spd_LostFocus(object sender, RoutedEventArgs e)
        {
            change_spd();
        }

        private void param_spd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_spd();
            }
        }

        /// <summary>
        /// This is the commit pattern used by every free-text parameter. Parse the text with the
        /// current culture, fall back to the `info` value on a parse failure or an out-of-range
        /// value, report any problem, send "cfg spd=" only when the value changed, and then sync
        /// the box, the cache and `info`.
        /// </summary>
        private void change_spd()
        {
            float temp = info.spd;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_spd.Text);
            }
            catch
            {
                temp = info.spd;
                statusMsg = "error speed, valid speed range is (-128000, 128000).";
            }
            finally
            {
                // Bounds are inclusive: ±128000 itself is accepted, while 128001 is rejected and
                // reverted to `info.spd`.
                if (temp > 128000.0f || temp < (-128000))
                {
                    temp = info.spd;
                    statusMsg = "wrong speed, valid speed range is (-128000, 128000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            // Comparing with `info` means focus loss or Return on unchanged text sends nothing.
            if (info.spd != temp)
                info.sendCommand("cfg spd=" + temp.ToString("f0"));

            param_spd.Text = "" + temp.ToString("f0");
            // Writing both the cache and `info` makes the next `update_spd` see no difference, so
            // the new text is not overwritten.
            spd = info.spd = temp;
        }
      
        private void btn_ena_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("ena");
        }

        private void btn_off_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("off");
        }

        private void btn_mov_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("mov");
        }

        private void btn_pos_Click(object sender, RoutedEventArgs e)
        {
            // The box text is parsed again here rather than taken from `info.targetPos`, so
            // whatever integer is typed is sent even if the box has not been committed. Text that
            // does not parse sends nothing and shows no message.
            try
            {
                int pos = Int32.Parse(ctrl_target_pos.Text);
                info.sendCommand("pos " + pos.ToString("d"));
            }
            catch
            { }
        }

        private void btn_stp_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("stp");
        }

        private void btn_zero_start_Click(object sender, RoutedEventArgs e)
        {
            // "ena" is queued before "mov", in the same order as pressing the two separate
            // buttons.
            info.sendCommand("ena");
            info.sendCommand("mov");
        }

        private void btn_zero_stop_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("stp");
        }

        private void btn_org_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("org");
        }

        private void param_bdr_LostFocus(object sender, RoutedEventArgs e)
        {
            change_bdr();            
        }

        private void change_bdr()
        {
            // This is the only commit method that checks `info` for null, returning before
            // anything is parsed or changed.
            UInt32 temp ;

            if (info != null)
                temp = info.bdr;
            else
                return;

            String statusMsg = null;

            try
            {
                // UInt32.Parse rejects a minus sign, so negative text ends in the catch branch.
                // The message it sets quotes the RS485 range whatever the mode is.
                temp = UInt32.Parse(param_bdr.Text);
            }
            catch
            {
                temp = info.bdr;
                statusMsg = "error baudrate, valid baudrate range is (2400, 230400).";
            }
            finally
            {
                // Limits depend on the static link mode: RS485 accepts 2400 to 230400 and RS232
                // accepts 9600 to 921600, inclusive. In any other mode, any parsed value passes.
                // For example, 4800 on RS232 is reverted to `info.bdr`.
                if ((garvetor_information.commMode == garvetor_information.GARVETOR_COMM_MODE_RS485) && (temp > 230400 || temp < 2400))
                {
                    temp = info.bdr;
                    statusMsg = "wrong baudrate, valid baudrate range for rs485 is (2400, 230400).";
                }
                else if ((garvetor_information.commMode == garvetor_information.GARVETOR_COMM_MODE_RS232) && (temp > 921600 || temp < 9600))
                {
                    temp = info.bdr;
                    statusMsg = "wrong baudrate, valid baudrate range for rs232 is (9600, 921600).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.bdr != temp)
                info.sendCommand("cfg bdr=" + temp.ToString("d"));

            param_bdr.Text = "" + temp.ToString("d");
            bdr = info.bdr = temp;
        }

        private void expander_ctrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Programmatic selection changes from `update_cid` also arrive here. The cache and `info`
        /// already match at that point, so no command goes out.
        /// </summary>
        private void param_cid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (info != null)
            {
                // The selection maps to id index+1. Index -1 (no selection) casts to 0xFFFFFFFF
                // and wraps back to 0 after the +1.
                UInt32 temp = (UInt32)param_cid.SelectedIndex;

                // `info.cid - 1` is unsigned, so with cid 0 it also becomes 0xFFFFFFFF. A cleared
                // selection for cid 0 therefore matches and sends nothing, while picking index 2
                // for cid 1 sends "cfg cid=3".
                if (temp != (info.cid - 1))
                {
                    info.sendCommand("cfg cid=" + (temp + 1).ToString("d"));
                }

                cid = info.cid = temp + 1;
            }
        }

        private void param_mcs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is read before the null check; nothing is written until `info` exists.
            UInt32 temp = (UInt32)param_mcs.SelectedIndex;

            if (info != null)
            {
                if (info.mcs != temp)
                    info.sendCommand("mcs " + temp.ToString("d"));

                mcs = info.mcs = temp;
            }
        }

        private void param_acc_LostFocus(object sender, RoutedEventArgs e)
        {
            change_acc();
        }

        private void param_acc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_acc();
            }
        }

        private void change_acc()
        {
            float temp = info.acc;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_acc.Text);
            }
            catch
            {
                temp = info.acc;
                statusMsg = "error acc, valid acc range is (0, 128000000).";
            }
            finally
            {
                // Acceleration must lie between 0 and 128000000 inclusive; a negative entry such
                // as -5 is reverted to `info.acc`.
                if (temp > 128000000.0f || temp < 0)
                {
                    temp = info.acc;
                    statusMsg = "wrong acc, valid acc range is (0, 128000000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.acc != temp)
                info.sendCommand("cfg acc=" + temp.ToString("f0"));

            param_acc.Text = "" + temp.ToString("f0");
            acc = info.acc = temp;
        }

        private void param_dec_LostFocus(object sender, RoutedEventArgs e)
        {
            change_dec();
        }

        private void param_dec_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_dec();
            }
        }

        private void change_dec()
        {
            float temp = info.dec;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_dec.Text);
            }
            catch
            {
                temp = info.dec;
                statusMsg = "error dec, valid dec range is (0, 128000000).";
            }
            finally
            {
                // Deceleration shares the acceleration limits, 0 to 128000000 inclusive.
                if (temp > 128000000.0f || temp < 0)
                {
                    temp = info.dec;
                    statusMsg = "wrong dec, valid dec range is (0, 128000000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.dec != temp)
                info.sendCommand("cfg dec=" + temp.ToString("f0"));

            param_dec.Text = "" + temp.ToString("f0");
            dec = info.dec = temp;
        }

        private void param_cra_LostFocus(object sender, RoutedEventArgs e)
        {
            change_cra();
        }

        private void param_cra_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_cra();
            }
        }

        private void change_cra()
        {
            float temp = info.cra;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_cra.Text);
            }
            catch
            {
                temp = info.cra;
                statusMsg = "error cra, valid cra range is (0, 2.5).";
            }
            finally
            {
                // Accepted values are 0 to 2.5 inclusive; 2.6 reverts to `info.cra`.
                if (temp > 2.5f || temp < 0.0f)
                {
                    temp = info.cra;
                    statusMsg = "wrong cra, valid cra range is (0, 2.5).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.cra != temp)
                info.sendCommand("cur " + temp.ToString("f2"));

            param_cra.Text = "" + temp.ToString("f2");
            cra = info.cra = temp;
        }

        private void param_crn_LostFocus(object sender, RoutedEventArgs e)
        {
            change_crn();
        }

        private void param_crn_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_crn();
            }
        }

        private void change_crn()
        {
            float temp = info.crn;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_crn.Text);
            }
            catch
            {
                temp = info.crn;
                statusMsg = "error dr, valid crn range is (0, 1.0).";
            }
            finally
            {
                // crn accepts 0 to 1.0 inclusive.
                if (temp > 1.0f || temp < 0.0f)
                {
                    temp = info.crn;
                    statusMsg = "wrong dr, valid crn range is (0, 1.0).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.crn != temp)
                info.sendCommand("dr " + temp.ToString("f2"));

            param_crn.Text = "" + temp.ToString("f2");
            crn = info.crn = temp;
        }

        private void param_crh_LostFocus(object sender, RoutedEventArgs e)
        {
            change_crh();
        }

        private void param_crh_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_crh();
            }
        }

        private void change_crh()
        {
            float temp = info.crh;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_crh.Text);
            }
            catch
            {
                temp = info.crh;
                statusMsg = "error crh, valid crh range is (0, 2.5).";
            }
            finally
            {
                if (temp > 2.5f || temp < 0.0f)
                {
                    temp = info.crh;
                    statusMsg = "wrong crh, valid crh range is (0, 2.5).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.crh != temp)
                info.sendCommand("cfg crh=" + temp.ToString("f2"));

            param_crh.Text = "" + temp.ToString("f2");
            crh = info.crh = temp;
        }

        private void param_s1f_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each selector sends its index as the raw value, using the same n-to-n mapping the
            // matching update method uses to select it.
            UInt32 temp = (UInt32)param_s1f.SelectedIndex;

            if (info != null)
            {
                if (info.s1f != temp)
                    info.sendCommand("cfg s1f=" + temp.ToString("d"));

                s1f = info.s1f = temp;
            }
        }

        private void param_s1r_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_s1r.SelectedIndex;

            if (info != null)
            {
                if (info.s1r != temp)
                    info.sendCommand("cfg s1r=" + temp.ToString("d"));

                s1r = info.s1r = temp;
            }
        }

        private void param_s2f_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_s2f.SelectedIndex;

            if (info != null)
            {
                if (info.s2f != temp)
                    info.sendCommand("cfg s2f=" + temp.ToString("d"));

                s2f = info.s2f = temp;
            }
        }

        private void param_s2r_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_s2r.SelectedIndex;

            if (info != null)
            {
                if (info.s2r != temp)
                    info.sendCommand("cfg s2r=" + temp.ToString("d"));

                s2r = info.s2r = temp;
            }
        }

        private void param_zmd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_zmd.SelectedIndex;

            if (info != null)
            {
                if (info.zmd != temp)
                    info.sendCommand("cfg zmd=" + temp.ToString("d"));

                zmd = info.zmd = temp;
            }
        }

        private void param_osv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_osv.SelectedIndex;

            if (info != null)
            {
                if (info.osv != temp)
                    info.sendCommand("cfg osv=" + temp.ToString("d"));

                osv = info.osv = temp;
            }
        }

        private void param_snr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_snr.SelectedIndex;

            if (info != null)
            {
                if (info.snr != temp)
                    info.sendCommand("cfg snr=" + temp.ToString("d"));

                snr = info.snr = temp;
            }
        }

        private void param_zsd_LostFocus(object sender, RoutedEventArgs e)
        {
            change_zsd();
        }

        private void param_zsd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_zsd();
            }
        }

        private void change_zsd()
        {
            float temp = info.zsd;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_zsd.Text);
            }
            catch
            {
                temp = info.zsd;
                statusMsg = "error zsd, valid zsd range is (-128000, 128000).";
            }
            finally
            {
                // zsd uses the speed limits, ±128000 inclusive, and is sent rounded by "f0".
                if (temp > 128000.0f || temp < -128000)
                {
                    temp = info.zsd;
                    statusMsg = "wrong zsd, valid zsd range is (-128000, 128000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.zsd != temp)
                info.sendCommand("cfg zsd=" + temp.ToString("f0"));

            param_zsd.Text = "" + temp.ToString("f0");
            zsd = info.zsd = temp;
        }

        private void param_zsp_LostFocus(object sender, RoutedEventArgs e)
        {
            change_zsp();
        }

        private void param_zsp_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_zsp();
            }
        }


        private void change_zsp()
        {
            int temp = info.zsp;
            String statusMsg = null;

            try
            {
                temp = int.Parse(param_zsp.Text);
            }
            catch
            {
                temp = info.zsp;
                statusMsg = "error zsp, valid zsp range is (-2000000000, 2000000000).";
            }
            finally
            {
                // zsp is parsed as an int, so values outside Int32 fail in Parse and values
                // between 2000000000 and Int32's limits fail here.
                if (temp > 2000000000 || temp < -2000000000)
                {
                    temp = info.zsp;
                    statusMsg = "wrong zsp, valid zsp range is (-2000000000, 2000000000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.zsp != temp)
                info.sendCommand("cfg zsp=" + temp.ToString("d"));

            param_zsp.Text = "" + temp.ToString("d");
            zsp = info.zsp = temp;
        }

        private void param_dmd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_dmd.SelectedIndex;

            if (info != null)
            {
                if (info.dmd != temp)
                    info.sendCommand("cfg dmd=" + temp.ToString("d"));

                dmd = info.dmd = temp;
            }
        }
        private void param_dar_LostFocus(object sender, RoutedEventArgs e)
        {
            change_dar();
        }

        private void param_dar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_dar();
            }
        }

        private void change_dar()
        {
            UInt32 temp = info.dar;
            String statusMsg = null;

            try
            {
                // A minus sign makes UInt32.Parse throw, so negative input reaches the catch
                // branch; accepted values run from 0 to 60.
                temp = UInt32.Parse(param_dar.Text);
            }
            catch
            {
                temp = info.dar;
                statusMsg = "error dar, valid dar range is (0, 60).";
            }
            finally
            {
                if (temp > 60 || temp < 0)
                {
                    temp = info.dar;
                    statusMsg = "wrong dar, valid dar range is (0, 60).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.dar != temp)
                info.sendCommand("cfg dar=" + temp.ToString("d"));

            param_dar.Text = "" + temp.ToString("d");
            dar = info.dar = temp;
        }

        private void btn_sav_Click(object sender, RoutedEventArgs e)
        {
            // "sav" is sent directly; the button is only enabled while `info.isCfg` is true, as
            // set by `update_cfg_res`.
            info.sendCommand("sav");
        }
        
        private void btn_sts_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("sts");
        }

        private void btn_cfg_Click(object sender, RoutedEventArgs e)
        {
            // This sends the same configuration request that `update_visible` issues when a new
            // device appears.
            info.sendCommand("cfg");
        }

        private void param_bdr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void param_bdr_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The baud box commits on Return and on focus loss; the SelectionChanged handler
                // above does nothing.
                change_bdr();
            }
        }

        private void btn_demo_get_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("demo");
        }

        private void btn_demo_add_Click(object sender, RoutedEventArgs e)
        {
            // These locals shadow the class fields spd, acc and dec. They exist only to check that
            // each box parses.
            int pos = 0;
            float spd = 0.0f;
            float acc = 0.0f;
            float dec = 0.0f;
            bool ok = true;

            try
            {
                pos = Int32.Parse(demo_pos.Text);
            }
            catch
            {
                ok = false;
            }
            try
            {
                spd = float.Parse(demo_spd.Text);                
            }
            catch
            {
                ok = false;
            }
            try
            {
                acc = float.Parse(demo_acc.Text);
            }
            catch
            {
                ok = false;
            }

            try
            {
                dec = float.Parse(demo_dec.Text);
            }
            catch
            {
                ok = false;
            }

            // A single failure among the four fields rejects the whole entry with one generic
            // message, and nothing is sent.
            if (ok == false)
            {
                garvetor_information.statusString = "demo add error.";
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }
            else
            {                
                // The command is built from the raw box text, not from the parsed numbers, and no
                // range check is applied. Text that parses with surrounding spaces, such as " 5 ",
                // goes out with those spaces.
                info.sendCommand("demo add pos=" + demo_pos.Text + " spd=" + demo_spd.Text + " acc=" + demo_acc.Text + " dec=" + demo_dec.Text);
            }
        }

        private void btn_demo_clear_Click(object sender, RoutedEventArgs e)
        {
            // The device list is cleared by command and the local node list right after, without
            // waiting for any reply.
            info.sendCommand("demo clear");
            info.clear_demo_node();
        }

        private void btn_demo_start_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("demo start");
        }

        private void btn_demo_stop_Click(object sender, RoutedEventArgs e)
        {
            info.sendCommand("demo stop");
        }

        public void addDemoNode()
        {
            // The 16 demo nodes owned by `info` are appended to the demo list panel, matching the
            // count `update_demo` refreshes. This needs `info` to be set and is meant to run once.
            IAddChild p = this.demo_list;
            for (int i = 0; i < 16; i++)
            {
                p.AddChild(info.get_demo_node(i));
            }

        }

        private void param_pas_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_pas.SelectedIndex;

            if (info != null)
            {
                if (info.pas != temp)
                    info.sendCommand("cfg pas=" + temp.ToString("d"));

                pas = info.pas = temp;
            }
        }

        private void param_res_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_res();
            }
        }

        private void param_res_LostFocus(object sender, RoutedEventArgs e)
        {
            change_res();
        }

        private void change_res()
        {
            UInt32 temp = info.res;
            String statusMsg = null;

            try
            {
                temp = UInt32.Parse(param_res.Text);
            }
            catch
            {
                temp = info.res;
                statusMsg = "error res, valid res range is (1000, 20000).";
            }
            finally
            {
                // res accepts 1000 to 20000 inclusive; 500 reverts to `info.res` with the "wrong
                // res" message.
                if (temp > 20000 || temp < 1000)
                {
                    temp = info.res;
                    statusMsg = "wrong res, valid res range is (1000, 20000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.res != temp)
                info.sendCommand("cfg res=" + temp.ToString("d"));

            param_res.Text = "" + temp.ToString("d");
            res = info.res = temp;
        }

        private void param_s3f_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_s3f.SelectedIndex;

            if (info != null)
            {
                if (info.s3f != temp)
                    info.sendCommand("cfg s3f=" + temp.ToString("d"));

                s3f = info.s3f = temp;
            }
        }
        private void param_s3r_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UInt32 temp = (UInt32)param_s3r.SelectedIndex;

            if (info != null)
            {
                if (info.s3r != temp)
                    info.sendCommand("cfg s3r=" + temp.ToString("d"));

                s3r = info.s3r = temp;
            }
        }

        private void param_ang_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_ang();
            }
        }

        private void param_ang_LostFocus(object sender, RoutedEventArgs e)
        {
            change_ang();
        }
        private void change_ang()
        {
            float temp = info.ang;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_ang.Text);
            }
            catch
            {
                temp = info.ang;
                statusMsg = "error res, valid ang range is (0.1, 36).";
            }
            finally
            {
                // ang accepts 0.1 to 36 inclusive and is sent and shown with the "f" format, for
                // example 0.9 as "cfg ang=0.90".
                if (temp > 36f || temp < 0.1f)
                {
                    temp = info.ang;
                    statusMsg = "wrong res, valid ang range is (0.1, 36).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.ang != temp)
                info.sendCommand("cfg ang=" + temp.ToString("f"));

            param_ang.Text = "" + temp.ToString("f");
            ang = info.ang = temp;
        }

        private void param_rpm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_rpm();
            }
        }

        private void param_rpm_LostFocus(object sender, RoutedEventArgs e)
        {
            change_rpm();
        }
        private void change_rpm()
        {
            int temp = info.rpm;
            String statusMsg = null;

            try
            {
                temp = int.Parse(param_rpm.Text);
            }
            catch
            {
                temp = info.rpm;
                statusMsg = "error, valid rpm range is (0, 1200).";
            }
            finally
            {
                // rpm is an int from 0 to 1200 inclusive.
                if (temp > 1200 || temp < 0)
                {
                    temp = info.rpm;
                    statusMsg = "wrong rpm, valid rpm range is (0, 1200).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.rpm != temp)
                info.sendCommand("cfg rpm=" + temp.ToString("d"));

            param_rpm.Text = "" + temp.ToString("d");
            rpm = info.rpm = temp;
        }

        private void param_rds_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                change_rds();
            }
        }

        private void param_rds_LostFocus(object sender, RoutedEventArgs e)
        {
            change_rds();
        }

        private void change_rds()
        {
            float temp = info.rds;
            String statusMsg = null;

            try
            {
                temp = float.Parse(param_rds.Text);
            }
            catch
            {
                temp = info.rds;
                statusMsg = "error rds, valid rds range is (-1000, 1000).";
            }
            finally
            {
                // rds accepts -1000 to 1000 inclusive, and negative values are allowed. It is sent
                // with the "f" format, for example -2.5 as "cfg rds=-2.50".
                if (temp > 1000.0f || temp < -1000)
                {
                    temp = info.rds;
                    statusMsg = "wrong rds, valid rds range is (-1000, 1000).";
                }
            }

            if (statusMsg != null)
            {
                garvetor_information.statusString = statusMsg;
                garvetor_information.statusMode = garvetor_information.GARVETOR_SM_STATUS_STRING;
            }

            if (info.rds != temp)
                info.sendCommand("cfg rds=" + temp.ToString("f"));

            param_rds.Text = "" + temp.ToString("f");
            rds = info.rds = temp;
        }
    }
}
