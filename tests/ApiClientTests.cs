/*
 * Checks that the content API client turns the server's error responses into ApiException
 * messages: a request made before sign-in is refused, the same request succeeds after sign-in, and
 * an unknown id fails with its own message. A client is built for each call, so the one made after
 * sign-in is built after the login has run.
 */
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using Lorlatro.Common.Databases.SurgeonApp.Services;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Managers;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>The content API client's errors, as the screens show them.</summary>
    public class ApiClientTests : TestHome
    {
        /// <summary>
        /// The parameters are read when Client() is called, not once for the class; the
        /// cancellation source is never cancelled here.
        /// </summary>
        static LorlatroApiClient Client() => new LorlatroApiClient(
            ServiceLocator.Current.GetInstance<IApiParameters>().Get(), new CancellationTokenSource(), ServiceLocator.Current.GetInstance<ILog>());

        [Fact]
        public async Task ServerErrorsBecomeTheMessagesTheScreensShow()
        {
            // The server must be answering before the app boots, since every request below goes to
            // it.
            ContentServerFixture.EnsureStarted();
            using (AppHost.Start())
            {
                // Without a token the server answers with an error body, whose description is shown.
                var refused = await Assert.ThrowsAsync<ApiException>(() => Client().GetAssetForIdAsync(CancellationToken.None, "1001"));
                Assert.Equal("The access token is missing, invalid or expired.", refused.Message);

                // Sign-in must succeed, with a null Error, before the same id can be fetched.
                Assert.Null((await ManagerBase<AccountManager>.Shared.LoginAsync("jmiller", "scalpel-2024", CancellationToken.None)).Error);
                Assert.Equal("1001", (await Client().GetAssetForIdAsync(CancellationToken.None, "1001")).Id);

                // An id the server has no asset for gives a different error body, so its message
                // differs from the refused-token one.
                var missing = await Assert.ThrowsAsync<ApiException>(() => Client().GetAssetForIdAsync(CancellationToken.None, "9999"));
                Assert.Equal("This file is no longer available.", missing.Message);
            }
        }
    }
}
