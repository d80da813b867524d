namespace SydaRex.Util.Definitions
{
    // Flags for debug message control
    public enum DEBUG_FLAGS
    {
        // Error-related message
        J_ERROR,
        // Warning-related message
        J_WARNING,
        // Info-related message
        J_INFO,
        // State-related message
        J_STATE,
        // Command line and registry operations and open/close device
        J_CMDLINE,
        // Registry read\write operations
        J_REGOPER,
        // IO control operations
        J_IOCTL,
        // Event operations
        J_EVENT,
        // Line control operations
        J_LINECTL,
        // AGC control operations
        J_AGCCTL,
        // JACK control operations
        J_JACKCTL
    }
}
