// Stand-in for Plugin.FacebookClient (a sign-in service): answers for the test identity in JALDAVEX_FACEBOOK_USER, else "cancelled";
// the sign-in is kept in the Settings stand-in's file until Logout.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.FacebookClient.Abstractions;
using Plugin.Settings;

namespace Plugin.FacebookClient.Abstractions
{
	public enum FacebookPermissionType
	{
		Read,
		Publish
	}

	public enum FacebookActionStatus
	{
		Canceled,
		Completed
	}

	public class FacebookResponse<T>
	{
		public FacebookResponse(FacebookActionStatus status, T data)
		{
			Status = status;
			Data = data;
		}

		public FacebookActionStatus Status { get; }
		public T Data { get; }
	}

	public class FacebookSharePhoto
	{
		public FacebookSharePhoto(string caption, byte[] image)
		{
			Caption = caption;
			Image = image;
		}

		public string Caption { get; }
		public byte[] Image { get; }
	}

	public class FacebookSharePhotoContent
	{
		public FacebookSharePhotoContent(FacebookSharePhoto[] photos)
		{
			Photos = photos;
		}

		public FacebookSharePhoto[] Photos { get; set; }
	}

	public interface IFacebookClient
	{
		bool IsLoggedIn { get; }
		string ActiveToken { get; }
		string[] ActivePermissions { get; }
		Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read);
		Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read);
		Task<FacebookResponse<bool>> ShareAsync(FacebookSharePhotoContent content);
		void Logout();
	}
}

namespace Plugin.FacebookClient
{
	public static class CrossFacebookClient
	{
		public static IFacebookClient Current { get; } = new TestIdentity();

		class TestIdentity : IFacebookClient
		{
			public bool IsLoggedIn => ActiveToken != null;
			// Kept on the phone until Logout, as the SDK keeps its login: in the settings' file.
			public string ActiveToken
			{
				get => CrossSettings.Current.GetValueOrDefault("FacebookClient.ActiveToken", null);
				private set => CrossSettings.Current.AddOrUpdateValue("FacebookClient.ActiveToken", value);
			}
			public string[] ActivePermissions { get; private set; } = new string[0];

			public Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
			{
				return Task.FromResult(new FacebookResponse<bool>(FacebookActionStatus.Canceled, false));
			}

			// The user's data as a JSON string; the token names the e-mail, and the backend
			// replacement takes it as the Facebook identity.
			public Task<FacebookResponse<string>> RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType = FacebookPermissionType.Read)
			{
				var email = Environment.GetEnvironmentVariable("JALDAVEX_FACEBOOK_USER");
				if (string.IsNullOrEmpty(email))
					return Task.FromResult(new FacebookResponse<string>(FacebookActionStatus.Canceled, null));

				ActiveToken = "fb-test:" + email;
				ActivePermissions = permissions ?? new string[0];
				var names = email.Split('@')[0].Split(new[] { '.', '_' }, 2);
				var text = CultureInfo.InvariantCulture.TextInfo;
				var data = new JObject
				{
					["id"] = Id(email),
					["email"] = email,
					["first_name"] = text.ToTitleCase(names[0]),
					["last_name"] = names.Length > 1 ? text.ToTitleCase(names[1]) : ""
				};
				return Task.FromResult(new FacebookResponse<string>(FacebookActionStatus.Completed, data.ToString(Newtonsoft.Json.Formatting.None)));
			}

			public Task<FacebookResponse<bool>> ShareAsync(FacebookSharePhotoContent content)
			{
				Console.WriteLine("[facebook] " + content.Photos?[0]?.Caption);
				return Task.FromResult(new FacebookResponse<bool>(FacebookActionStatus.Canceled, false));
			}

			public void Logout()
			{
				ActiveToken = null;
				ActivePermissions = new string[0];
			}

			// A numeric id that stays the same for the same address (FNV-1a).
			static string Id(string email)
			{
				ulong hash = 14695981039346656037;
				foreach (var c in email.ToLowerInvariant())
					hash = (hash ^ c) * 1099511628211;
				return (hash % 1000000000000000).ToString(CultureInfo.InvariantCulture);
			}
		}
	}
}
