// Stand-in for the company's web service that the app signs in against: registration, login and
// password reset, under basic auth, answering {"status", "code"}. Accounts and reset codes live in
// memory while it runs; a reset code is "mailed" by printing it on the console.
// Start: dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5080
// [--ApiUser NAME --ApiKey KEY] (by default the pair that the app sends).
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

var app = WebApplication.Create(args);
var credentials = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(
    (app.Configuration["ApiUser"] ?? "API_USER_PLACEHOLDER") + ":" + (app.Configuration["ApiKey"] ?? "API_KEY_PLACEHOLDER")));
var accounts = new ConcurrentDictionary<string, Registration>(StringComparer.OrdinalIgnoreCase);
var resetCodes = new ConcurrentDictionary<string, string>();

app.Use(async (context, next) =>
{
    if (context.Request.Headers.Authorization != credentials)
        await Answer(401, "Unauthorized").ExecuteAsync(context);
    else
        await next(context);
});

app.MapPost("/user/register", (Registration user) =>
    accounts.TryAdd(user.email, user) ? Answer(200, "Registered") : Answer(409, "Already registered"));

app.MapPost("/user/login", (Login login) =>
{
    if (!accounts.TryGetValue(login.email, out var user))
        return Answer(404, "User not found");
    return user.password == login.password ? Answer(200, "Logged in") : Answer(401, "Wrong password");
});

app.MapPost("/password/confirm", (ResetCodeRequest request) =>
{
    if (!accounts.ContainsKey(request.email))
        return Answer(404, "User not found");
    var code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
    resetCodes[code] = request.email;
    Console.WriteLine($"MAIL to {request.email}: reset code {code}");
    return Answer(200, "Code sent");
});

app.MapPost("/password/reset", (PasswordReset reset) =>
{
    // A code is good for one reset.
    if (reset.token == null || !resetCodes.TryRemove(reset.token, out var email))
        return Answer(404, "Invalid code");
    accounts[email] = accounts[email] with { password = reset.password };
    return Answer(200, "Password reset");
});

app.Run();

static IResult Answer(int code, string status) => Results.Json(new { status, code }, statusCode: code);

// The JSON keys that the app sends.
record Registration(string email, string password, string first_name, string last_name, string company_name);
record Login(string email, string password);
record ResetCodeRequest(string email);
record PasswordReset(string token, string password);
