using System.Windows;
namespace DVCapture
{
    public partial class App : Application
    {
    }
}
