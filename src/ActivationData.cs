/// <summary>
/// Holds an activation user info string and its signature as compile-time constants.
/// </summary>
public sealed class ActivationData {
    public const string userInfo = "YOUR_ACTIVATION_USER_INFO";
    public const string userSignature = "YOUR_ACTIVATION_USER_SIGNATURE";
    public ActivationData() {
    }
    }
