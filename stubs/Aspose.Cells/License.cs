// Stand-in for Aspose.Cells.License: a plain no-op; it reads no file and grants nothing.
namespace Aspose.Cells
{
    public class License
    {
        /// <summary>Does nothing: this stand-in has no licensed features to unlock.</summary>
        public void SetLicense(string licenseName)
        {
        }
    }
}
