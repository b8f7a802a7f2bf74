/*
 * Wraps tenant registration calls on the service connection and turns every outcome, including
 * thrown exceptions, into a VDResult, so callers check a result instead of catching.
 */
using System;
using System.Threading.Tasks;
using CALBEREL.Nephele.ContactsByXPhone.Proto;

namespace CALBEREL.Atlas.VDir
{
    public class VDTenantRegistration
    {
        /// <summary>
        /// Every service call goes through this connection inside a try block, so even a null
        /// connection ends as a failure result rather than a thrown exception.
        /// </summary>
        private readonly VDServiceConnection _serviceConnection;

        public VDTenantRegistration(VDServiceConnection serviceConnection)
        {
            _serviceConnection = serviceConnection;
        }

        /// <summary>
        /// Copies the response fields one by one into a VDTenantRegistrationState; a failed call
        /// yields a failure carrying only the exception message.
        /// </summary>
        public async Task<VDResult<VDTenantRegistrationState>> RegistrationStateAsync()
        {
            try
            {
                var resp = await _serviceConnection.GetRegistrationStateAsync();
                return VDResult.Ok(new VDTenantRegistrationState
                {
                    AdminEmail = resp.AdminEmail,
                    AppId = resp.AppId,
                    AdminName = resp.AdminName,
                    CompanyAddress = resp.CompanyAddress,
                    CompanyName = resp.CompanyName,
                    FunctionCertificatePem = resp.FunctionCertificatePem,
                    IsRegistered = resp.IsRegistered,
                    IsRegisteredCloud = resp.IsRegisteredCloud,
                    IsRegisteredLocal = resp.IsRegisteredLocal,
                    IsServiceCertAvailable = resp.IsServiceCertAvailable,
                    ServiceCertificateThumbprint = resp.ServiceCertificateThumbprint,
                    TenantIdCALBEREL = resp.TenantIdCALBEREL,
                    TenantId = resp.TenantId,
                    XId = resp.XId,
                });
            }
            catch (Exception ex)
            {
                return VDResult.Failure<VDTenantRegistrationState>(ex.Message);
            }
        }

        /// <summary>
        /// The server's oneof response decides the result: the Success case becomes Ok, and any
        /// other case, including an unset one, becomes a failure carrying the server's Error. The
        /// local machine name is added to the request.
        /// </summary>
        public async Task<VDResult<RegisterResponseSuccess, ErrorResponse>> TryRegisterAsync(
            string accessTokenAad, string companyName, string companyAddress, string adminName, string adminEmail)
        {
            try
            {
                var success = await _serviceConnection.RegisterAsync(new RegisterRequest()
                {
                    AccessTokenAad = accessTokenAad,
                    CompanyName = companyName,
                    CompanyAddress = companyAddress,
                    AdminName = adminName,
                    AdminEmail = adminEmail,
                    MachineName = Environment.MachineName,
                });

                return success.ResponseCase == RegisterResponse.ResponseOneofCase.Success
                    ? VDResult.Ok<RegisterResponseSuccess, ErrorResponse>(success.Success)
                    : VDResult.Failure<RegisterResponseSuccess, ErrorResponse>(success.Error, "error");
            }
            catch (Exception ex)
            {
                // Exceptions are shaped like a server error, with type about:blank and the message
                // as details, so both failure paths return the same ErrorResponse form.
                return VDResult.Failure<RegisterResponseSuccess, ErrorResponse>(new ErrorResponse() { Type = "about:blank", Details = ex.Message }, "error");
            }
        }

        /// <summary>
        /// Same result mapping as registration, sending only the access token.
        /// </summary>
        public async Task<VDResult<UnregisterResponseSuccess, ErrorResponse>> TryUnregisterAsync(
            string accessTokenAad)
        {
            try
            {
                var resp = await _serviceConnection.UnregisterAsync(accessTokenAad);

                return resp.ResponseCase == UnregisterResponse.ResponseOneofCase.Success
                    ? VDResult.Ok<UnregisterResponseSuccess, ErrorResponse>(resp.Success)
                    : VDResult.Failure<UnregisterResponseSuccess, ErrorResponse>(resp.Error, "error");
            }
            catch (Exception ex)
            {
                return VDResult.Failure<UnregisterResponseSuccess, ErrorResponse>(new ErrorResponse() { Type = "about:blank", Details = ex.Message }, "error");
            }
        }
    }
}
