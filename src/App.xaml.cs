using System.Windows;

namespace GARVETOR
{
    public partial class App : Application
    {
    }
}
