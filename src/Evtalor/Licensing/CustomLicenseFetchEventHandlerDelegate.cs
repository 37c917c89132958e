/*
 * Handler signature for custom license fetching: sender plus fetch event arguments, no return
 * value.
 */
namespace Evtalor.Licensing
{
    public delegate void CustomLicenseFetchEventHandler(object sender, CustomLicenseFetchEventArgs e);
}
