// Stands in for the user service's login page, the page the app opens in the browser (ILoginAuthenticator): GET
// shows a password form for the login in progress; POST checks the user's password and, when it is right, marks the
// login done and sends the browser back to the app's callback address (303, Location). A wrong password is refused
// (403) and the login stays open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace FieldServer
{
	public class LoginPage
	{
		readonly ServerData data;

		public LoginPage(ServerData data)
		{
			this.data = data;
		}

		public void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			Dictionary<string, string> form = request.HttpMethod == "POST"
				? ParseForm(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
				: ParseForm(request.Url.Query.TrimStart('?'));
			form.TryGetValue("token", out var token);
			lock (data)
			{
				if (token == null || !data.LoginRequests.TryGetValue(token, out var login) || login.Used)
				{
					Write(context, 404, Page("This login has expired. Start again in the app.", null, null));
					return;
				}
				if (request.HttpMethod != "POST")
				{
					Write(context, 200, Page(null, login.Email, token));
					return;
				}
				form.TryGetValue("password", out var password);
				var user = data.FindUser(login.Email);
				if (user == null || !user.CheckPassword(password))
				{
					Write(context, 403, Page("Wrong password.", login.Email, token));
					return;
				}
				login.User = user;
				var callback = login.CallbackUrl + (login.CallbackUrl.Contains("?") ? "&" : "?") + "token=" + Uri.EscapeDataString(token);
				context.Response.StatusCode = 303;
				context.Response.RedirectLocation = callback;
				context.Response.Close();
			}
		}

		static Dictionary<string, string> ParseForm(string text)
		{
			var values = new Dictionary<string, string>();
			foreach (var part in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var index = part.IndexOf('=');
				var key = WebUtility.UrlDecode(index < 0 ? part : part.Substring(0, index));
				values[key] = index < 0 ? "" : WebUtility.UrlDecode(part.Substring(index + 1));
			}
			return values;
		}

		static string Page(string message, string email, string token)
		{
			var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Log in</title></head><body><h1>Log in</h1>");
			if (message != null)
				html.Append("<p>").Append(WebUtility.HtmlEncode(message)).Append("</p>");
			if (token != null)
			{
				html.Append("<form method=\"post\"><input type=\"hidden\" name=\"token\" value=\"").Append(WebUtility.HtmlEncode(token)).Append("\">")
					.Append("<p>").Append(WebUtility.HtmlEncode(email)).Append("</p>")
					.Append("<label>Password <input type=\"password\" name=\"password\"></label> <button type=\"submit\">Log in</button></form>");
			}
			return html.Append("</body></html>").ToString();
		}

		static void Write(HttpListenerContext context, int status, string html)
		{
			var bytes = Encoding.UTF8.GetBytes(html);
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/html; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
