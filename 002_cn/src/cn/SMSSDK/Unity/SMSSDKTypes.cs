/*
 * Enums and a callback interface for the SMS SDK. Action codes start at 1, and handlers receive
 * the action as an int plus an untyped response on completion or on error.
 */
namespace cn.SMSSDK.Unity
{
    public enum ActionType
    {
        GetCode = 1,
        CommitCode = 2,
        GetSupportedCountries = 3,
        SubmitUserInfo = 4,
        GetFriends = 5,
        GetVersion = 6,
        ShowRegisterView = 7,
        ShowContractFriendsView = 8,
    }

    public enum CodeType
    {
        TextCode = 0,
        VoiceCode = 1,
    }

    public interface SMSSDKHandler
    {
        void onComplete(int action, object resp);
        void onError(int action, object resp);
    }
}
