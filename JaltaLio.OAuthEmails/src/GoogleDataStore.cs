/*
 * Adapts the Google client library's IDataStore to one stored string reached through two
 * delegates, so OAuth tokens persist wherever the caller's delegates put them. StoreAsync
 * serializes the value to JSON and passes it to the setter. GetAsync deserializes whatever the
 * getter returns. DeleteAsync and ClearAsync both write an empty string, and every method ignores
 * the key, so all keys share the one slot.
 */
using Google.Apis.Json;
using Google.Apis.Util.Store;
using System;
using System.Threading.Tasks;

namespace JaltaLio.OAuthEmails
{
    public class GoogleDataStore : IDataStore
    {
        private Action<string> _setAction;
        private Func<string> _getFunc;

        public GoogleDataStore(Action<string> setAction, Func<string> getFunc)
        {
            _setAction = setAction;
            _getFunc = getFunc;
        }

        public Task StoreAsync<T>(string key, T value)
        {
            string data = NewtonsoftJsonSerializer.Instance.Serialize(value);
            _setAction(data);
            return Task.CompletedTask;
        }

        public Task DeleteAsync<T>(string key)
        {
            _setAction("");
            return Task.CompletedTask;
        }

        public Task<T> GetAsync<T>(string key)
        {
            var tcs = new TaskCompletionSource<T>();
            try
            {
                string? json = _getFunc();
                // A null or empty slot yields default(T), which for a token type is null and tells
                // the library that nothing is stored.
                if (string.IsNullOrEmpty(json))
                {
                    tcs.SetResult(default(T));
                }
                else
                {
                    T value = NewtonsoftJsonSerializer.Instance.Deserialize<T>(json);
                    tcs.SetResult(value);
                }
            }
            catch (Exception ex)
            {
                // Errors from the getter or the deserializer are placed on the returned task, so
                // they reach the caller when it awaits, not at the call itself.
                tcs.SetException(ex);
            }
            return tcs.Task;
        }

        public Task ClearAsync()
        {
            _setAction("");
            return Task.CompletedTask;
        }
    }
}
