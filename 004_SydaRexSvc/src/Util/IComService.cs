namespace SydaRex.Svc.Util
{
    /// <summary>
    /// A helper Windows service that SydaRexService registers, starts and stops.
    /// </summary>
    public interface IComService
    {
        bool IsRegisted();
        void RegisterToSys();
        bool IsRunning();
        void Start();
        void Stop();
        void UnregisterFromSys();
    }
}
