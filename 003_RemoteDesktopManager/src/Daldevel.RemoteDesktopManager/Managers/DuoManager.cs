using System.Collections;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Duo;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Signs a user in with Duo: pre-authentication, a push, call, text or passcode, and the polling of an asynchronous push or call.
    /// </summary>
    public static class DuoManager
    {
        #region Members
        private static DuoAuthClient client;
        #endregion

        #region Methods
        public static DuoAuthenticationResponse AuthenticationByPasscode(string username, string passcode, string ipAddress, bool async)
        {
            return Authenticate(username, "passcode", null, passcode, ipAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationByPhone(string username, string device, string ipAddress, bool async)
        {
            return Authenticate(username, "phone", device, null, ipAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationByPush(string username, string device, string ipAddress, bool async)
        {
            return Authenticate(username, "push", device, null, ipAddress, async);
        }

        public static DuoAuthenticationResponse AuthenticationBySms(string username, string device, string ipAddress, bool async)
        {
            return Authenticate(username, "sms", device, null, ipAddress, async);
        }

        public static DuoAuthenticationStatusResponse AuthenticationStatus(string txid)
        {
            DuoAuthReply reply = Request("GET", "/auth/v2/auth_status", new Dictionary<string, string> { { "txid", txid ?? string.Empty } });
            if (reply == null || !reply.IsOK)
            {
                return new DuoAuthenticationStatusResponse
                {
                    AuthenticationStatusResult = DuoAuthenticationStatus.Deny,
                    AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.NoConnectionAttempted
                };
            }

            return new DuoAuthenticationStatusResponse
            {
                AuthenticationStatusResult = ToAuthenticationStatus(GetString(reply.Response, "result")),
                AuthenticationStatusAttempt = DuoAuthenticationStatusAttempt.ConnectionAttempted
            };
        }

        public static DuoCheckResponse Check()
        {
            DuoAuthReply reply = Request("GET", "/auth/v2/check", new Dictionary<string, string>());
            return new DuoCheckResponse { Status = reply != null && reply.IsOK ? DuoStatus.AllOk : DuoStatus.Error };
        }

        public static PreauthResponse Preauthentication(string username, string ipAddress, string trustedDeviceToken)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string> { { "username", username ?? string.Empty } };
            AddIfNotEmpty(parameters, "ipaddr", ipAddress);
            AddIfNotEmpty(parameters, "trusted_device_token", trustedDeviceToken);

            DuoAuthReply reply = Request("POST", "/auth/v2/preauth", parameters);
            if (reply == null || !reply.IsOK)
            {
                return new PreauthResponse { Status = DuoStatus.Error };
            }

            PreauthResponse response = new PreauthResponse
            {
                Status = DuoStatus.OK,
                EnrollPortalUrl = GetString(reply.Response, "enroll_portal_url")
            };

            switch (GetString(reply.Response, "result"))
            {
                case "allow":
                    response.DuoPreAuthResult = DuoPreAuthResult.Allow;
                    break;
                case "enroll":
                    response.DuoPreAuthResult = DuoPreAuthResult.EnrollRequired;
                    break;
                case "auth":
                    response.DuoPreAuthResult = DuoPreAuthResult.Auth;
                    break;
                default:
                    response.DuoPreAuthResult = DuoPreAuthResult.Deny;
                    break;
            }

            if (reply.Response.TryGetValue("devices", out object devices) && devices is IEnumerable deviceList)
            {
                foreach (object item in deviceList)
                {
                    if (item is IDictionary<string, object> device)
                    {
                        response.Devices.Add(ToDevice(device));
                    }
                }
            }

            return response;
        }

        public static void SetSettings(string integrationKey, string secretKey, string apiHostname)
        {
            client = new DuoAuthClient(integrationKey, secretKey, apiHostname);
        }

        private static void AddIfNotEmpty(IDictionary<string, string> parameters, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parameters[name] = value;
            }
        }

        private static DuoAuthenticationResponse Authenticate(string username, string factor, string device, string passcode, string ipAddress, bool async)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "username", username ?? string.Empty },
                { "factor", factor }
            };
            AddIfNotEmpty(parameters, "device", string.IsNullOrEmpty(device) ? (factor == "passcode" ? null : "auto") : device);
            AddIfNotEmpty(parameters, "passcode", passcode);
            AddIfNotEmpty(parameters, "ipaddr", ipAddress);
            if (async)
            {
                parameters["async"] = "1";
            }

            DuoAuthReply reply = Request("POST", "/auth/v2/auth", parameters);
            if (reply == null || !reply.IsOK)
            {
                return new DuoAuthenticationResponse { AuthenticationStatus = DuoAuthenticationStatus.Deny };
            }

            string txid = GetString(reply.Response, "txid");
            return new DuoAuthenticationResponse
            {
                TxID = txid,
                AuthenticationStatus = string.IsNullOrEmpty(txid) ? ToAuthenticationStatus(GetString(reply.Response, "result")) : DuoAuthenticationStatus.Waiting
            };
        }

        private static string GetString(IDictionary<string, object> values, string name)
        {
            return values != null && values.TryGetValue(name, out object value) ? value?.ToString() : null;
        }

        private static DuoAuthReply Request(string method, string path, IDictionary<string, string> parameters)
        {
            return client?.Request(method, path, parameters);
        }

        private static DuoAuthenticationStatus ToAuthenticationStatus(string result)
        {
            switch (result)
            {
                case "allow":
                    return DuoAuthenticationStatus.Allow;
                case "waiting":
                    return DuoAuthenticationStatus.Waiting;
                default:
                    return DuoAuthenticationStatus.Deny;
            }
        }

        private static DuoDevice ToDevice(IDictionary<string, object> values)
        {
            DuoDevice device = new DuoDevice
            {
                Device = GetString(values, "device"),
                DisplayName = GetString(values, "display_name"),
                Type = GetString(values, "type")
            };

            if (values.TryGetValue("capabilities", out object capabilities) && capabilities is IEnumerable list)
            {
                foreach (object capability in list)
                {
                    switch (capability?.ToString())
                    {
                        case "push":
                            device.CapabilitiesType.Add(DuoCapability.Push);
                            break;
                        case "phone":
                            device.CapabilitiesType.Add(DuoCapability.Phone);
                            break;
                        case "sms":
                            device.CapabilitiesType.Add(DuoCapability.Sms);
                            break;
                    }
                }
            }

            return device;
        }
        #endregion
    }
}
