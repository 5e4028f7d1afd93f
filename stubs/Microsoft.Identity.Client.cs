// PLAIN STAND-IN for Microsoft's sign-in library (Microsoft.Identity.Client), only the members the application calls.
// Microsoft's sign-in service can't be reached here and is not rebuilt: no browser, no server, the client id and
// authority are not checked. Interactive sign-in signs one account in to the app object and returns a new access
// token; silent sign-in returns a new token for an account signed in through that app object, and throws otherwise.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public enum AzureCloudInstance { AzurePublic }

    /// <summary>A signed-in account.</summary>
    public interface IAccount { }

    public class AuthenticationResult
    {
        internal AuthenticationResult() { AccessToken = Guid.NewGuid().ToString("N"); }

        public string AccessToken { get; }
    }

    public interface IPublicClientApplication
    {
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        Task<IEnumerable<IAccount>> GetAccountsAsync();
    }

    public class PublicClientApplicationBuilder
    {
        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;
        public PublicClientApplicationBuilder WithAuthority(AzureCloudInstance cloud, string tenant, bool validateAuthority = true) => this;
        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    internal class PublicClientApplication : IPublicClientApplication
    {
        private class Account : IAccount { }

        /// <summary>The account signed in through this app object, or null.</summary>
        private IAccount signedIn;

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(() =>
            {
                if (signedIn == null) signedIn = new Account();
                return new AuthenticationResult();
            });
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(() =>
            {
                if (account == null || account != signedIn) throw new InvalidOperationException("No account is signed in: sign in interactively first.");
                return new AuthenticationResult();
            });
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            return Task.FromResult<IEnumerable<IAccount>>(signedIn == null ? new IAccount[0] : new[] { signedIn });
        }
    }

    /// <summary>A sign-in to run; it runs at once, on the caller's thread, and its task holds the result or the failure.</summary>
    public abstract class AbstractAcquireTokenParameterBuilder
    {
        private readonly Func<AuthenticationResult> signIn;

        internal AbstractAcquireTokenParameterBuilder(Func<AuthenticationResult> signIn) { this.signIn = signIn; }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            var task = new Task<AuthenticationResult>(signIn);
            task.RunSynchronously();
            return task;
        }
    }

    public class AcquireTokenInteractiveParameterBuilder : AbstractAcquireTokenParameterBuilder
    {
        internal AcquireTokenInteractiveParameterBuilder(Func<AuthenticationResult> signIn) : base(signIn) { }
    }

    public class AcquireTokenSilentParameterBuilder : AbstractAcquireTokenParameterBuilder
    {
        internal AcquireTokenSilentParameterBuilder(Func<AuthenticationResult> signIn) : base(signIn) { }

        public AcquireTokenSilentParameterBuilder WithForceRefresh(bool forceRefresh) => this;
    }
}
