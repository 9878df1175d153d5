/*
 * Declares four lifecycle calls that an implementing control must provide: startup, shutdown,
 * activation and deactivation.
 */
namespace FH950_Sensor
{
    interface IFH950UserControl
    {
        void Startup();
        void Shutdown();
        void Activate();
        void Deactivate();
    }
}
