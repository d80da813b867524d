namespace SydaRex.Svc.RegistryUtil
{
    /// <summary>
    /// What a registry monitor saw change between two reads.
    /// </summary>
    public enum EventType
    {
        ValueModified,
        DirAdded,
        ValueAdded,
        ValueDeleted,
        DirDeleted,
        NoChange
    }
}
