/*
 * Sends account requests to the remote service through one shared REST client. That client uses
 * HTTP basic authentication and keeps a cookie container, so cookies set by one call go out with
 * later calls. Each method posts its request object as a JSON body to a fixed path and parses the
 * response body into a WebResponse carrying status and code.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using WellaZo;
using WellaZo.Models;
using RestSharp.Authenticators;

namespace WellaZo.Services
{
    public class WebResponse
    {
        public string status { get; set; }
        public int code { get; set; }
    }

    public class WebServiceClient
    {
        RestClient rest;
        /// <summary>
        /// The service's base address, read when the shared client is first built.
        /// </summary>
        public static string BaseUrl = "https://api.colorchart.example/";

        /// <summary>
        /// Field initializers run before the constructor body, so these values are set when the
        /// authenticator is built.
        /// </summary>
        string api_user = "API_USER_PLACEHOLDER";
        string api_key = "API_KEY_PLACEHOLDER";

        static WebServiceClient current;
        static object locker = new object();

        public static WebServiceClient Current
        {
            get
            {
                // The lock stops two threads from each building a client at the same moment.
                lock (locker)
                {
                    if(current == null)
                    {
                        current = new WebServiceClient();
                    }
                    return current;
                }
            }
        }

        WebServiceClient()
        {
            var cookies = new CookieContainer();
            rest = new RestClient(BaseUrl)
            {
                Authenticator = new HttpBasicAuthenticator(api_user, api_key),
                CookieContainer = cookies
            };
        }

        public WebResponse RegisterUser(RegisterUserRequest register)
        {
            var request = new RestRequest("user/register", Method.POST);
            request.AddJsonBody(register);
            // Only the response body is read; the HTTP status of the call is not inspected, so
            // callers judge the outcome from status and code in the parsed body.
            var result = rest.Execute(request).Content;
            return JsonConvert.DeserializeObject<WebResponse>(result);
        }

        public WebResponse Login(LoginRequest login)
        {
            var request = new RestRequest("user/login", Method.POST);
            request.AddJsonBody(login);
            var result = rest.Execute(request).Content;
            return JsonConvert.DeserializeObject<WebResponse>(result);
        }

        public WebResponse RequestResetToken(ResetTokenRequest reset)
        {
            var request = new RestRequest("password/confirm", Method.POST);
            request.AddJsonBody(reset);
            var result = rest.Execute(request).Content;
            return JsonConvert.DeserializeObject<WebResponse>(result);
        }

        public WebResponse ResetPassword(ResetPasswordRequest reset)
        {
            var request = new RestRequest("password/reset", Method.POST);
            request.AddJsonBody(reset);
            var result = rest.Execute(request).Content;
            return JsonConvert.DeserializeObject<WebResponse>(result);
        }
    }
}
