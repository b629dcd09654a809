/*
 * Declares interfaces for window component setup and for integer error callbacks.
 */
using System.Windows.Controls;

namespace GARVETOR
{
    interface IMainWindow
    {
        void InitializeComponent();
    }

    interface IGarvetorError
    {
        void onError(int errCode );
    }
}
