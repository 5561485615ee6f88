/*
 * Result of a cloud-save request: a status, the remote save when one was read, and a conflict
 * version token; construction and setters are internal to the assembly.
 */
namespace Valbezo
{
    public class DistantUserSettingsResult
    {
        internal DistantUserSettingsResult(EUserSettingsResult r, UserSettings save = null, string token = null)
        {
            result = r;
            distantSave = save;
            resultToken = token;
        }

        public EUserSettingsResult result { get; internal set; }
        public UserSettings distantSave { get; internal set; }
        public string resultToken { get; internal set; }
    }
}
