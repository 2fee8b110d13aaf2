// Stands in for the app's real web services (approval, PIN sign-in, update), which cannot be had
// here: builds the one server, maps the three services' routes and starts it. The request classes
// carry the property names that the app's own request models send.
using System;
using System.IO;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ApprovalServer
{
    public static class ApprovalServerHost
    {
        /// <summary>
        /// Loads the data (data.json beside this assembly unless dataPath is given), starts the
        /// server at url and returns it running. Its ApprovalServerState is in app.Services.
        /// </summary>
        public static WebApplication Start(string url, string dataPath = null)
        {
            dataPath = Path.GetFullPath(dataPath ?? Path.Combine(Path.GetDirectoryName(typeof(ApprovalServerHost).Assembly.Location), "data.json"));
            var state = new ApprovalServerState(dataPath);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = Path.GetDirectoryName(dataPath) });
            builder.WebHost.UseUrls(url);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            });
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            // The PIN client joins its base address and endpoint as text, so "//" can occur.
            app.Use((context, next) =>
            {
                string path = context.Request.Path.Value;
                if (path != null && path.Contains("//"))
                {
                    context.Request.Path = Regex.Replace(path, "/{2,}", "/");
                }
                return next(context);
            });
            app.UseRouting();

            var approval = app.MapGroup("/ApprovalCenter");
            approval.MapPost("/GenerateSession", ([FromBody] string token) => state.GenerateSession(token));
            approval.MapPost("/GetApplicationDetails", (ApprovalListConfigurationRequest r, HttpRequest h) => state.ApplicationDetails(r, BaseUrl(h)));
            approval.MapPost("/GetApplicationCount", (ApprovalListConfigurationRequest r, HttpRequest h) => state.ApplicationCount(r, BaseUrl(h)));
            approval.MapPost("/GetUIConfiguration", (ApprovalListConfigurationRequest r) => state.UIConfiguration(r));
            approval.MapPost("/GetApprovalRequests", (ApprovalListConfigurationRequest r) => state.ApprovalRequests(r));
            approval.MapPost("/GetApprovalRequestDetails", (ApprovalListConfigurationRequest r) => state.ApprovalRequestDetails(r));
            approval.MapPost("/SubmitApprovalRequests", (SubmitApprovalRequest r) => state.Submit(r));

            var pin = app.MapGroup("/PinAuth");
            pin.MapPost("/RegisterAndVerifyDevice", (DeviceVerificationReq r) => state.VerifyDevice(r));
            pin.MapPost("/RegisterAndVerifyEmail", (EmailVerificationReq r) => state.VerifyEmail(r));
            pin.MapPost("/VerifyOTP", (OTPVerificationReq r) => state.VerifyOtp(r));
            pin.MapPost("/ResendOTP", (ResendPinReq r) => state.ResendOtp(r));
            pin.MapPost("/ReEnterEmail", (ReEnterEmailReq r) => state.ReEnterEmail(r));
            pin.MapPost("/ResetPin", (SetPinReq r) => state.SetPin(r));
            pin.MapPost("/SignIN", (LoginReq r) => state.SignIn(r));
            pin.MapPost("/ForgotPin", (ForgotPinReq r) => state.ForgotPin(r));
            pin.MapPost("/ChangePin", (ChangePinReq r) => state.ChangePin(r));
            pin.MapPost("/SignOut", ([FromBody] string body) => state.SignOut(body));

            app.MapPost("/EAS/ForceUpdateByAppName", (AppDetailsReqModel r, HttpRequest h) => state.ForceUpdate(r, BaseUrl(h)));
            app.MapGet("/Files/{name}", (string name) =>
            {
                string path = state.ServedFile(name);
                return path == null ? Results.NotFound() : Results.File(path, name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "application/vnd.android.package-archive");
            });

            app.Start();
            return app;
        }

        static string BaseUrl(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host;
        }
    }

    // 001 sends this one shape (or a part of it) to every approval call but submit.
    public class ApprovalListConfigurationRequest
    {
        public string AppID { get; set; }
        public string Token { get; set; }
        public string SessionID { get; set; }
        public string RequestID { get; set; }
        public string Status { get; set; }
        public string Directflag { get; set; }
    }

    public class SubmitApprovalRequest
    {
        public string AppID { get; set; }
        public string SessionID { get; set; }
        public string Token { get; set; }
        public string[] RequestIDs { get; set; }
        public int Decision { get; set; }
        public int IsMultiple { get; set; }
        public SubmitAppDetailBaseInfoShifts[] SubmitAppDetailBaseInfoShifts { get; set; }
        public string Comments { get; set; }
    }

    public class SubmitAppDetailBaseInfoShifts
    {
        public string RequestID { get; set; }
        public string RoleID { get; set; }
        public string Billability { get; set; }
        public int TotalAmount { get; set; }
        public string Comment { get; set; }
        public ShiftItem[] ShiftDetails { get; set; }
    }

    public class ShiftItem
    {
        public int Count { get; set; }
        public string ShiftName { get; set; }
        public int Rate { get; set; }
        public int Value { get; set; }
    }

    public class AppDetailsReqModel
    {
        public string AppName { get; set; }
        public string CurrentVersion { get; set; }
        public string Device_OS { get; set; }
    }

    public class DeviceVerificationReq
    {
        public string DeviceID { get; set; }
        public string DevicePlatform { get; set; }
    }

    public class EmailVerificationReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        public string ApplicationName { get; set; }
    }

    public class OTPVerificationReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        public string OTP { get; set; }
        public string ApplicationName { get; set; }
        public bool IsForgotRequest { get; set; }
    }

    public class ResendPinReq
    {
        public string UniqueID { get; set; }
        public string EmailID { get; set; }
        public string ApplicationName { get; set; }
    }

    public class ReEnterEmailReq
    {
        public string UniqueID { get; set; }
        public string ApplicationName { get; set; }
    }

    public class SetPinReq
    {
        public string UniqueID { get; set; }
        public string Pin { get; set; }
    }

    public class LoginReq
    {
        public string UniqueID { get; set; }
        public string Pin { get; set; }
        public string ApplicationName { get; set; }
    }

    public class ChangePinReq
    {
        public string UniqueID { get; set; }
        public string OldPin { get; set; }
        public string Pin { get; set; }
    }

    public class ForgotPinReq
    {
        public string UniqueID { get; set; }
        public string ApplicationName { get; set; }
        public string DeviceID { get; set; }
    }
}
