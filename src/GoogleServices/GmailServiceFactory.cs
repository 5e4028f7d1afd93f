/*
 * Authorizes a user through Google's installed-app OAuth flow and builds a Gmail API client from
 * the resulting credential. The token is cached in a FileDataStore at credentialStorePath, so
 * later calls with the same userName can reuse it instead of prompting again. The service is the
 * return value, while the credential and its access token are handed back through the ref
 * parameters. reserved1, dataDirectory and reserved2 are not read.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.PeopleService.v1;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using System.Threading;

namespace GoogleServices
{
    internal class GmailServiceFactory
    {
		public static GmailService CreateGmailService(string applicationName,
			 string clientId, string clientSecret, string reserved1, string userName,
			 string dataDirectory, string reserved2,
			 ref string accessToken, ref UserCredential credential, string credentialStorePath)
		{
			try
			{
				// The People API contacts scope is requested alongside the Gmail scopes, so the
				// single credential returned can also be used for a contacts client.
				string[] scopes = {
					GmailService.Scope.GmailReadonly,
					GmailService.Scope.GmailLabels,
					GmailService.Scope.GmailInsert,
					PeopleServiceService.Scope.Contacts
				};

				try
				{
					// The async authorization is blocked on synchronously; passing true to
					// FileDataStore makes credentialStorePath a full path rather than a folder
					// name under the user's application data.
					credential = Google.Apis.Auth.OAuth2.GoogleWebAuthorizationBroker.AuthorizeAsync(new Google.Apis.Auth.OAuth2.ClientSecrets
					{
						ClientId = clientId,
						ClientSecret = clientSecret
					},
				 scopes,
				 userName,
				 System.Threading.CancellationToken.None,
			 new Google.Apis.Util.Store.FileDataStore(credentialStorePath, true)).GetAwaiter().GetResult();

					accessToken = credential.Token.AccessToken;

					// Create the service.
					var service = new GmailService(new Google.Apis.Services.BaseClientService.Initializer()
					{
						HttpClientInitializer = credential,
						ApplicationName = applicationName
					});

					return service;

				}
				catch { throw; }

			}
			catch
			{
				throw;
			}
		}
    }
}
