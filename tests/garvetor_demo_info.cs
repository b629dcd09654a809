namespace GARVETOR
{
    /// <summary>
    /// Test double of the WPF demo panel in src/garvetor_demo_info.xaml.cs, which needs WPF;
    /// it holds only the members that garvetor_information calls, and keeps nothing.
    /// </summary>
    public class garvetor_demo_info
    {
        public void set_info(int pos, float spd, float acc, float dec)
        {
        }

        public void show()
        {
        }

        public void hide()
        {
        }
    }
}
