using System;
using System.Runtime.InteropServices;

namespace PrilaTix
{
    /// <summary>
    /// Members carry no explicit values, so each gets its declaration position starting at zero;
    /// the native engine sees those integers, so inserting or reordering members shifts every later
    /// code.
    /// </summary>
    [Guid("72C0FF7D-F9C6-40A3-955F-491CDC86B377")]
    public enum RegistrationResult
{
    /// <summary>
    ///Registration completed successfully.
    ///</summary>
    RegistrationSucceeded,
    ///<summary>
    ///Invalid registration data
    ///</summary>
    InvalidRegistrationData,
    ///<summary>
    ///Serial number required
    ///</summary>
    SerialNumberRequired,
    ///<summary>
    ///Internet communication error
    ///</summary>
    InternetCommunicationError,
    ///<summary>
    ///Registration server encountered an error
    ///</summary>
    RegistrationServerError,
    ///<summary>
    ///Exceeded number of allowed registrations
    ///</summary>
    TooManyRegistrations,
    ///<summary>
    ///Failed to unlock registration
    ///</summary>
    UnlockFailed,
    ///<summary>
    /// Invalid serial number
    ///</summary>
    InvalidSerialNumber,
    ///<summary>
    /// Proxy requires authentication
    ///</summary>
    ProxyAuthenticationRequired,
    ///<summary>
    /// Registration key could not be accessed
    ///</summary>
    RegistryKeyInaccessible,
    ///<summary>
    /// Wrapper key required
    ///</summary>
    WrapperKeyRequired,
    ///<summary>
    /// Could not determine registration state
    ///</summary>
    RegistrationStateUnknown,
}

    /// <summary>
    /// Values are implicit positions, so Unregistered is 0 and Expired is 3; the order must match
    /// the native engine's numbering.
    /// </summary>
    [Guid("4A6866DE-8CE9-48E8-9080-3199E458A805")]
    public enum RegistrationStatus
{
    ///<summary>
    /// The application has not been registered
    ///</summary>
    Unregistered, 
    ///<summary>
    /// The application has been successfully registered
    ///</summary>
    Registered, 
    ///<summary>
    /// The application is in trial mode
    ///</summary>
    Trial,
    ///<summary>
    /// Registration has expired
    ///</summary>
    Expired
}
}
