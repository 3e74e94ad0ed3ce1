using System.Text;

namespace Leadtools.WebScanning.Host.Custom
{
    /// <summary>
    /// A delegate to hold the Panini callback method.
    /// </summary>
    /// <param name="message"></param>
    public delegate void PaniniCallbackDelegate(StringBuilder message);
}
