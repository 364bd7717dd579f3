// Stand-in for the native service manager's COM type library (PSUAApiLib); the services are a
// single process-wide running state.
namespace PSUAApiLib
{
    public interface IUAServiceManager
    {
        void Start();
        void Stop();
    }

    public class UAServiceManager : IUAServiceManager
    {
        public static bool Running { get; private set; }

        public void Start()
        {
            Running = true;
        }

        public void Stop()
        {
            Running = false;
        }
    }
}
