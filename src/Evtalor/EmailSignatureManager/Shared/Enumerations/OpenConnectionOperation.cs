/*
 * Identifies which operation is opening a connection: the application connecting to its store,
 * several connection tests, or repair and compact.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum OpenConnectionOperation
    {
        ApplicationConnectingToStore = 0,
        TestConnectionSettingsDatabaseDialog = 1,
        TestConnectionOtherUtilityDialog = 2,
        TestConnectionToGeneralDatabase = 3,
        RepairAndCompact = 4,
        TestConnectionToClientAccessService = 5
    }
}
