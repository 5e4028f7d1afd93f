// PLAIN STAND-IN for the EseView library (a viewer of ESE databases, the store format of Windows Live Mail).
// src only constructs its view model and keeps it; nothing of it is called.
namespace EseView
{
    public class MainViewModel { }
}
