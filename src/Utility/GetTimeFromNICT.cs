using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using LitJson;
using UniRx;
using UnityEngine;

namespace UnityGame.Utility
{
    /// <summary>
    /// Asks the NICT-style time server at <see cref="Url"/> for the current time when it starts,
    /// and streams the answer. The server answers JSON whose "st" is the time in Unix seconds.
    /// </summary>
    public class GetTimeFromNICT : MonoBehaviour, IObservableEx<GetTimeFromNICT.DateTime>
    {
        /// <summary>
        /// How an ask ended.
        /// </summary>
        public enum WWWStatus
        {
            OK,
            Error,
        }

        /// <summary>
        /// One answer: the status and, when OK, the server's time in local time.
        /// </summary>
        public class DateTime
        {
            public WWWStatus Status { get; set; }
            public System.DateTime NowDate { get; set; }
        }

        /// <summary>
        /// Address of the time server. A setting: the host sets it before the object starts; when
        /// it is unset, the answer is an error.
        /// </summary>
        public static string Url { get; set; }

        /// <summary>
        /// Seconds after which an unanswered ask ends in an error.
        /// </summary>
        private const int TimeoutSec = 5;

        private static readonly HttpClient _Client = new HttpClient { Timeout = TimeSpan.FromSeconds(TimeoutSec) };

        /// <summary>
        /// Null until the first answer arrives; a late subscriber gets the latest answer.
        /// </summary>
        private readonly ReactiveProperty<DateTime> _Stream = new ReactiveProperty<DateTime>();

        private void Start()
        {
            StartCoroutine(Request());
        }

        /// <summary>
        /// Asks off the main thread and waits frame by frame, so frames go on while it waits.
        /// </summary>
        private IEnumerator Request()
        {
            var task = Task.Run(() => _Client.GetStringAsync(Url));
            yield return new WaitUntil(() => task.IsCompleted);

            var answer = new DateTime { Status = WWWStatus.Error };
            try
            {
                // "st" may come as a whole number or with a fraction.
                var st = JsonMapper.ToObject(task.Result)["st"];
                var sec = st.IsDouble ? (double)st : st.IsLong ? (long)st : (int)st;
                answer.NowDate = DateTimeOffset.FromUnixTimeMilliseconds((long)(sec * 1000)).LocalDateTime;
                answer.Status = WWWStatus.OK;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"GetTimeFromNICT: {Url}: {e.GetBaseException().Message}");
            }
            _Stream.Value = answer;
        }

        /// <summary>
        /// The answers; null until the first one.
        /// </summary>
        public IObservable<DateTime> OnStream()
        {
            return _Stream;
        }
    }
}
