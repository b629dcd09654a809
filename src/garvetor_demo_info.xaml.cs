/*
 * Shows one demo entry (position, speed, acceleration, deceleration) as a user control. set_info,
 * show and hide only record values and the wanted visibility in fields. update copies them onto
 * the control, so it must be called for any change to appear.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARVETOR
{
    /// <summary>
    /// garvetor_demo_info.xaml の相互作用ロジック
    /// </summary>
    public partial class garvetor_demo_info : UserControl
    {
        private int    pos    = 0;
        private float  spd    = 0.0f;
        private float  acc    = 0.0f;
        private float  dec    = 0.0f;
        private bool   flag   = false;
        private Visibility  flagVisable = Visibility.Collapsed;

        public garvetor_demo_info()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the four values and marks them for redraw only when at least one differs from
        /// what is held. Equal values leave flag untouched.
        /// </summary>
        public void set_info(int pos,float spd,float acc,float dec)
        {
            if ( pos!= this.pos 
                || spd != this.spd
                || acc != this.acc
                || dec != this.dec )
            {
                this.pos = pos;
                this.spd = spd;
                this.acc = acc;
                this.dec = dec;
                flag = true;
            }
        }

        public void show()
        {
            flagVisable = Visibility.Visible;
        }

        public void hide()
        {
            flagVisable = Visibility.Collapsed;
        }

        /// <summary>
        /// Visibility is written only when it differs from the wanted state. The texts are written
        /// only while visible and flagged. flag is never cleared, so after the first change every
        /// visible call rewrites them. Speeds use the culture's default fixed-point digits.
        /// </summary>
        public void update()
        {
            if (flagVisable != Visibility)
            {
                Visibility = flagVisable;
            }

            if (flagVisable == Visibility.Visible)
            {
                if (flag == true)
                {
                    demo_node_pos.Text = pos.ToString("d");
                    demo_node_spd.Text = spd.ToString("f");
                    demo_node_acc.Text = acc.ToString("f");
                    demo_node_dec.Text = dec.ToString("f");
                }
            }
        }
    }
}
