/*
 * Validates the sign-in fields, connects to an Exchange Web Services mailbox, then either opens
 * the mailbox-mapping step or starts the upload. When providerIndex is 31 it signs in
 * interactively through MSAL and wraps the token in an OAuthNetworkCredential held in Credential.
 * Otherwise it builds a NetworkCredential from the typed user name and password. It then tries a
 * fixed list of addresses in order, keeping the first working client in Client and ServiceUrl, and
 * reads MailboxInfo. Failures show a message and call ResetControls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using Microsoft.Identity.Client;
using GoogleServices;

namespace WLMConverterWizard {
	public partial class MainWindow : Form {
		private async void Office365Option() {
			try
			{
				// The providerIndex 31 path needs only a user name, because credentials come from
				// the interactive token request below.
				if (providerIndex == 31 && UserNameBox.Text.Trim() == string.Empty)
				{
					MessageBox.Show(StringTable.GetString(45076), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					ResetControls();
					return;
				}

				// Every other provider needs both fields, and whitespace-only input counts as
				// empty.
				if (providerIndex != 31 && (UserNameBox.Text.Trim() == string.Empty || PasswordBox.Text.Trim() == string.Empty))
				{
					MessageBox.Show(StringTable.GetString(45129), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					ResetControls();
					return;
				}

				try
				{
					if (adminAccountCheck.Checked)
						ShowMailboxMapping(0);
					else
						UpdateStatusLabel(-1);

					System.Net.NetworkCredential credential = null;

					// Forces TLS 1.2 unless the setting is 0 (SystemDefault).
					if (ServicePointManager.SecurityProtocol != 0)
						ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

					if (providerIndex == 31)
					{
						IPublicClientApplication pcaOAuthClient = PublicClientApplicationBuilder.Create(defaultCaption)
							.WithRedirectUri(StringTable.GetString(45204))
							.WithAuthority(AzureCloudInstance.AzurePublic, StringTable.GetString(45243), true)
							.Build();

						string[] scopes = { StringTable.GetString(30485) };
						// Awaits an interactive sign-in, and the built client application is kept
						// in AuthApp.
						var authResult = await pcaOAuthClient.AcquireTokenInteractive(scopes).ExecuteAsync();
						string accessToken = authResult.AccessToken;
						Credential = new OAuthNetworkCredential(accessToken);
						AuthApp = pcaOAuthClient;
					}
					else
					{
						credential = new NetworkCredential(UserNameBox.Text, PasswordBox.Text, "");
					}

					List<string> endPoints = new List<string>();

					endPoints.Add(StringTable.GetString(32643));
					endPoints.Add(StringTable.GetString(45256));
					endPoints.Add(StringTable.GetString(45343));
					endPoints.Add(StringTable.GetString(45432));
					endPoints.Add(StringTable.GetString(45533));
					endPoints.Add(StringTable.GetString(45626));

					// The first address that GetEWSClient accepts without throwing is kept and the
					// loop stops, while exceptions from earlier addresses are swallowed.
					for (int index = 0; index < endPoints.Count; index++)
					{
						try
						{
							if (providerIndex == 31)
								Client = EWSClient.GetEWSClient(endPoints[index], Credential);
							else
								Client = EWSClient.GetEWSClient(endPoints[index], credential);
							ServiceUrl = endPoints[index];
							break;
						}
						catch
						{
						}
					}

					Client.UseSlashAsFolderSeparator = true;

					MailboxInfo = Client.GetMailboxInfo(UserNameBox.Text);

					if (Client == null)
					{
						MessageBox.Show(StringTable.GetString(45711), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						ResetControls();
						return;
					}

					targetMailbox = MailboxInfo;

					// In admin mode the mailbox list goes into contacts, isRunning becomes true,
					// and mapping step 1 replaces the upload.
					if (adminAccountCheck.Checked)
					{
						try
						{
							contacts = Client.GetMailboxes();
							isRunning = true;
							ShowMailboxMapping(1);
							return;
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.Message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							ResetControls();
							return;
						}
					}
					else
						isRunning = false;

					credential = null;
					endPoints = null;
				}
				catch (Exception ex)
				{
					// Logs the user name with the error before resetting.
					AppendLogLine(UserNameBox.Text + " : " + ex.Message);
					MessageBox.Show(StringTable.GetString(45711), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					ResetControls();
					return;
				}

				// Reached only in non-admin mode after a successful connection.
				StartOffice365Upload();
			}
			catch (Exception)
			{
				// Catches failures outside the inner handler, such as those thrown by
				// StartOffice365Upload.
				MessageBox.Show(StringTable.GetString(20752), messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				ResetControls();
			}
		}
	}
}
