/*
 * Handler signature for custom license storing: sender plus store event arguments, no return
 * value.
 */
namespace Evtalor.Licensing
{
    public delegate void CustomLicenseStoreEventHandler(object sender, CustomLicenseStoreEventArgs e);
}
