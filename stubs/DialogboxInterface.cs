// Stand-in for Agilent.B1500.DialogboxInterface: no dialog boxes are shown by a service.
namespace Agilent.B1500.DialogboxInterface
{
    public class DialogboxServiceProvider
    {
    }
}
