/*
 * Code-behind for the WPF application object, with only an empty constructor.
 */
using System.Windows;

namespace ImageResizer
{
    public sealed partial class App : System.Windows.Application
    {
        public App()
        {
        }
    }
}
