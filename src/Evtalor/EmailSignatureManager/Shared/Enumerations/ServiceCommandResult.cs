/*
 * Reply to a service command, with both success values first, at zero and one.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    [DoNotPruneType]
    public enum ServiceCommandResult
    {
        [SerialisableEnum("Success")]
        Success = 0,

        [SerialisableEnum("SuccessWithRestart")]
        SuccessWithRestart = 1,

        [SerialisableEnum("NothingToDo")]
        NothingToDo = 2,

        /// <summary>
        /// The text name keeps exactly the member's spelling.
        /// </summary>
        [SerialisableEnum("WorkInProgess")]
        WorkInProgess = 3,

        /// <summary>
        /// From here on, the values report why a command did not run or finish.
        /// </summary>
        [SerialisableEnum("ServiceIsStopping")]
        ServiceIsStopping = 4,

        [SerialisableEnum("OtherError")]
        OtherError = 5
    }
}
