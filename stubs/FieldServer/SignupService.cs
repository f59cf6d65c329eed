// Stands in for the sign-up service (mobile/freeBim/signup, posted by the app's sign-up page): a JSON form
// (MiraTro.Shared.SignUpForm) creates a user with their password and a BIM Viewer project of their own, answered
// {"statusCode":"201"}; a form the service can't take is answered {"statusCode":"403","message":{"error":{field:
// reason}}}. Without "commit" the form is only checked.
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;
using MiraTro.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FieldServer
{
	public class SignupService
	{
		readonly ServerData data;

		public SignupService(ServerData data)
		{
			this.data = data;
		}

		public string Handle(string body)
		{
			SignUpForm form;
			try
			{
				form = JsonConvert.DeserializeObject<SignUpForm>(body);
			}
			catch (JsonException)
			{
				return Refused("form", "is not a sign-up form");
			}
			if (form == null)
				return Refused("form", "is empty");
			foreach (var (field, value) in new[] { ("firstname", form.FirstName), ("lastname", form.LastName), ("company", form.CompanyName), ("email", form.Email), ("password", form.Password) })
			{
				if (string.IsNullOrWhiteSpace(value))
					return Refused(field, "is required");
			}
			if (!form.Email.Contains('@'))
				return Refused("email", "is not an e-mail address");

			lock (data)
			{
				if (data.FindUser(form.Email) != null)
					return Refused("email", "is already signed up");
				if (!form.Commit)
					return Answer("200");

				var company = data.Companies.FirstOrDefault(c => string.Equals(c.Name, form.CompanyName.Trim(), StringComparison.OrdinalIgnoreCase));
				if (company == null)
				{
					company = new ServerCompany { ID = data.Companies.Max(c => c.ID) + 1, Name = form.CompanyName.Trim() };
					data.Companies.Add(company);
				}
				var user = new ServerUser
				{
					ID = data.Users.Where(u => u.ID < 10000).Max(u => u.ID) + 1,
					Guid = Guid.NewGuid().ToString(),
					Email = form.Email.Trim().ToLowerInvariant(),
					FirstName = form.FirstName.Trim(),
					LastName = form.LastName.Trim(),
					Phone = form.PhoneNumber,
					Company = company,
					Language = string.IsNullOrWhiteSpace(form.LanguageID) ? "en" : form.LanguageID,
					Created = DateTime.UtcNow,
				};
				user.SetPassword(form.Password);
				data.Users.Add(user);

				var project = new ServerProject
				{
					ID = data.Projects.Max(p => p.ID) + 1,
					Name = user.FirstName + "'s BIM Viewer project",
					Number = "BV-" + user.ID,
					Created = user.Created,
				};
				project.Modules.Add(CalbedexFieldModuleEnum.FreeBim);
				var role = new ServerRole { ID = project.ID * 10 + 1, Name = company.Name, Company = company };
				project.Roles.Add(role);
				project.Members.Add(new ProjectMember { User = user, SiteUserID = project.ID * 100 + 1, Role = role });
				data.Projects.Add(project);
				return Answer("201");
			}
		}

		static string Answer(string statusCode)
		{
			return new JObject { ["statusCode"] = statusCode }.ToString(Formatting.None);
		}

		static string Refused(string field, string reason)
		{
			return new JObject
			{
				["statusCode"] = "403",
				["message"] = new JObject { ["error"] = new JObject { [field] = reason } },
			}.ToString(Formatting.None);
		}
	}
}
