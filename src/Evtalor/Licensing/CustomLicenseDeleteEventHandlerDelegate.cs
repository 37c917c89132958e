/*
 * Handler signature for custom license deletion: sender plus delete event arguments, no return
 * value.
 */
namespace Evtalor.Licensing
{
    public delegate void CustomLicenseDeleteEventHandler(object sender, CustomLicenseDeleteEventArgs e);
}
