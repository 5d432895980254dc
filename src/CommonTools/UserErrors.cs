using System.Collections.Generic;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    /// <summary>
    /// Keeps the errors that were set so the installer can show them at the end.
    /// </summary>
    public class UserErrors : IUserErrors
    {
        public Dictionary<UserError, string> Errors { get; } = new Dictionary<UserError, string>();

        public void SetError(UserError error, string key)
        {
            Errors[error] = key;
        }
    }
}
