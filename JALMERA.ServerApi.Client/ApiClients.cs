/*
 * Gives one shared instance of each API client, built on first use through Lazy. The client
 * constructors are internal, so code outside this assembly reaches the clients only through these
 * properties. All of them send requests through the one RestClient held by RestProvider.
 */
using System;
using JALMERA.ServerApi.Client.Clients;

namespace JALMERA.ServerApi.Client
{
    public static class ApiClients
    {
        public static AccountsClient Accounts => _accounts.Value;

        public static LicensesClient Licenses => _licenses.Value;

        public static NewsClient News => _news.Value;

        public static SessionsClient Sessions => _sessions.Value;

        public static StatusClient Status => _status.Value;

        public static StoreClient Store => _store.Value;

        public static UpdatesClient Updates => _updates.Value;

        /// <summary>
        /// Lazy in its default mode runs the factory once, even when several threads read the
        /// property at the same time, so every caller gets the same AccountsClient.
        /// </summary>
        private static readonly Lazy<AccountsClient> _accounts = new Lazy<AccountsClient>(() => new AccountsClient());

        private static readonly Lazy<LicensesClient> _licenses = new Lazy<LicensesClient>(() => new LicensesClient());

        private static readonly Lazy<NewsClient> _news = new Lazy<NewsClient>(() => new NewsClient());

        private static readonly Lazy<SessionsClient> _sessions = new Lazy<SessionsClient>(() => new SessionsClient());

        private static readonly Lazy<StatusClient> _status = new Lazy<StatusClient>(() => new StatusClient());

        private static readonly Lazy<StoreClient> _store = new Lazy<StoreClient>(() => new StoreClient());

        private static readonly Lazy<UpdatesClient> _updates = new Lazy<UpdatesClient>(() => new UpdatesClient());
    }
}
