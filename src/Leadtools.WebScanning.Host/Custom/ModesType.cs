namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// Feeding mode of the Panini Vision API
    /// </summary>
    public enum ModesType : uint
    {
        FeedingMode_AutoFeeding = 0,
        FeedingMode_Continuous = 1,
    }
}
