/*
 * What to do with an Outlook setting: leave, set, verify or clear.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    internal enum UpdateOutlookSettingsOption
    {
        Leave = 0,
        Set = 1,
        Verify = 2,
        Clear = 3
    }
}
