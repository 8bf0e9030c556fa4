/*
 * Keeps a connection to an ActiveMQ broker through Apache NMS, listens on two topics for this
 * shop, and turns each JSON message into a .NET event chosen by its messageType. init connects and
 * subscribes. A connection exception or a failed init starts a retry loop in ScheduleReconnect,
 * which cleans up and calls init again every five seconds until it succeeds or UnSubscribe sets
 * _isStopped. The connection, session and consumers are static and reached through the Instance
 * singleton. _lock guards the reconnect flags, which the exception callback, the retry task and
 * UnSubscribe all change.
 */
using Apache.NMS;
using Apache.NMS.ActiveMQ;
using milaZa.model;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace milaZa
{
    /// <summary>
    /// Carries a deserialized message's data payload to the subscribers of Mqtt's events.
    /// </summary>
    public class MqttEventArgs : EventArgs
    {
        public object Data { get; }

        public MqttEventArgs(object data)
        {
            Data = data;
        }
    }

    public class Mqtt
    {
        /// <summary>
        /// Static so the static Instance, UnSubscribe and CleanupResources share it with instance
        /// code. C# locks are re-entrant, so init can take it while ScheduleReconnect already holds
        /// it.
        /// </summary>
        private static readonly object _lock = new object();

        // 타임아웃 설정
        private const int KeepAliveTime = 60000;   // 1분

        // 재연결 설정
        private const int ReconnectDelay = 5000;   // 5초 후 재연결 시도

        private static IConnection _connection;
        private static ISession _session;
        private static IMessageConsumer _consumer;
        private static IMessageConsumer _notiConsumer;
        /// <summary>
        /// _isReconnecting stays true while a retry loop is pending, so a second failure does not
        /// start another loop. _isStopped ends that loop after UnSubscribe.
        /// </summary>
        private bool _isReconnecting = false;
        private bool _isStopped = false;

        /// <summary>
        /// Appends the inactivity setting to the configured MqttUri as a query string, so the
        /// configured value must not already contain one.
        /// </summary>
        private static string MqttUriWithOptions =>
            System.Configuration.ConfigurationManager.AppSettings["MqttUri"]
            + $"?wireFormat.maxInactivityDuration={KeepAliveTime}";

        public event EventHandler<MqttEventArgs> AddNotiSubscribe;
        public event EventHandler<MqttEventArgs> AddOrdSubscribe;
        public event EventHandler<MqttEventArgs> OrdManageSubscribe;
        public event EventHandler<MqttEventArgs> SetOrdSubscribe;
        public event EventHandler<MqttEventArgs> SetOrdStaSubscribe;
        public event EventHandler<MqttEventArgs> WrapAlarmSendSubscribe;
        public event EventHandler<MqttEventArgs> SetShopSubscribe;
        public event EventHandler<MqttEventArgs> SetRiderSubscribe;
        public event EventHandler<MqttEventArgs> SetMallOrdStatusSubscribe;

        public Mqtt() { }

        public void init()
        {
            // Clearing _isStopped first lets a call after UnSubscribe connect again and retry on
            // failure.
            lock (_lock) { _isStopped = false; }

            // ── 기존 연결이 정상이면 재사용 (더블 연결 방지) ──
            if (_connection != null && _connection.IsStarted)
            {
                LogUtil.Instance().Log("MQTT already connected, skipping init.");
                return;
            }

            try
            {
                LogUtil.Instance().Log("MQTT INIT START");

                // shopInfo must be in the application properties. Without it, building the topic
                // names throws, which lands in the catch and schedules a retry.
                ShopInfo shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;

                IConnectionFactory connectionFactory = new ConnectionFactory(new Uri(MqttUriWithOptions));

                _connection = connectionFactory.CreateConnection("pos", "YOUR_MQ_PASSWORD");

                // Registered before Start so a failure on the live connection reaches
                // OnConnectionException and starts the reconnect loop.
                _connection.ExceptionListener += new Apache.NMS.ExceptionListener(OnConnectionException);

                _connection.Start();
                LogUtil.Instance().Log($"Connection started: {_connection.IsStarted}");

                _session = _connection.CreateSession();

                // The first topic is keyed by this shop's type and id, the second by shop type
                // only. Both feed the same listener.
                ITopic topic = _session.GetTopic($"1-{shopInfo.shopType}-{shopInfo.id}");
                ITopic notiTopic = _session.GetTopic($"1-noticeAdd-{shopInfo.shopType}");

                _consumer = _session.CreateConsumer(topic);
                _notiConsumer = _session.CreateConsumer(notiTopic);

                _consumer.Listener += new MessageListener(Consumer_Listener);
                _notiConsumer.Listener += new MessageListener(Consumer_Listener);

                LogUtil.Instance().Log($"Topic subscribed: 1-{shopInfo.shopType}-{shopInfo.id}");
                LogUtil.Instance().Log("UUID: " + (Application.Current.Properties["uuid"] as string));
                LogUtil.Instance().Log("MQTT INIT END");
                LogUtil.Instance().Log($"KeepAlive: time={KeepAliveTime}ms");
            }
            catch (Exception e)
            {
                LogUtil.Instance().Log($"Mqtt Connection Fail: {e}");

                // 초기 연결 실패 시에도 재연결 스케줄
                bool shouldReconnect = false;
                // Only a first failure starts a loop. When init runs inside ScheduleReconnect,
                // _isReconnecting is already true, so the running loop decides on the next
                // attempt.
                lock (_lock)
                {
                    if (!_isStopped && !_isReconnecting)
                    {
                        _isReconnecting = true;
                        shouldReconnect = true;
                    }
                }
                if (shouldReconnect)
                    ScheduleReconnect();
            }
        }

        /// <summary>
        /// Handlers are called on the thread that delivers the message, not necessarily the UI
        /// thread.
        /// </summary>
        private void Consumer_Listener(IMessage message)
        {
            try
            {
                var textMessage = message as ITextMessage;
                string jsonResponse = textMessage?.Text;

                // Non-text messages and empty bodies are dropped.
                if (string.IsNullOrEmpty(jsonResponse))
                    return;

                LogUtil.Instance().Log(jsonResponse);

                MqttMessage mqttMessage = JsonConvert.DeserializeObject<MqttMessage>(jsonResponse);

                if (mqttMessage == null)
                    return;

                if (mqttMessage.messageType == 0)
                    return;

                if (mqttMessage.uuid == Application.Current.Properties["uuid"] as string)
                    return;

                // Types 1, 3 to 7, 9, 10 and 12 map to one event each; 2, 8, 11 and any other
                // value are only logged. For example, type 6 raises SetOrdStaSubscribe with the
                // data payload as is.
                switch (mqttMessage.messageType)
                {
                    case 1:
                        OnAddNotiSubscribe(mqttMessage.data);
                        break;
                    case 3:
                        OnAddOrdSubscribe(mqttMessage.data);
                        break;
                    case 4:
                        OnOrdManageSubscribe(mqttMessage.data);
                        break;
                    case 5:
                        OnSetOrdSubscribe(mqttMessage.data);
                        break;
                    case 6:
                        OnSetOrdStaSubscribe(mqttMessage.data);
                        break;
                    case 7:
                        OnWrapAlarmSendSubscribe(mqttMessage.data);
                        break;
                    case 9:
                        OnSetShopSubscribe(mqttMessage.data);
                        break;
                    case 10:
                        OnSetRiderSubscribe(mqttMessage.data);
                        break;
                    case 12:
                        OnSetMallOrdStatusSubscribe(mqttMessage.data);
                        break;
                    default:
                        LogUtil.Instance().Log($"Unknown messageType: {mqttMessage.messageType}");
                        break;
                }
            }
            catch (Exception ex)
            {
                // JSON parsing errors and exceptions from any event handler end up here, and only
                // their message text is logged.
                LogUtil.Instance().Log("Consumer_Listener error: " + ex.Message);
            }
        }

        // ─────────────────────────────────────────────
        //  연결 예외 처리 && 자동 재연결 스케줄
        // ─────────────────────────────────────────────
        private void OnConnectionException(Exception ex)
        {
            // Only the first report of a lost connection starts the loop; later reports return at
            // once while it is pending.
            lock (_lock)
            {
                if (_isReconnecting) return;
                _isReconnecting = true;
            }

            LogUtil.Instance().Log(
                $"MQ connection lost: {ex.Message}. Reconnecting in {ReconnectDelay / 1000}s...");

            ScheduleReconnect();
        }

        /// <summary>
        /// Each attempt waits ReconnectDelay in a task continuation, then cleans up and calls init
        /// under _lock. Because init swallows its own errors, success is judged by whether the
        /// connection is started afterwards; only then is _isReconnecting cleared.
        /// </summary>
        private void ScheduleReconnect()
        {
            System.Threading.Tasks.Task.Delay(ReconnectDelay).ContinueWith(_ =>
            {
                bool success = false;

                lock (_lock)
                {
                    // Returning here ends the loop for good; UnSubscribe has already cleared
                    // _isReconnecting.
                    if (_isStopped) return; // UnSubscribe 됐으면 중단

                    try
                    {
                        // 기존 연결 리소스 정리
                        CleanupResources();

                        // 재연결 시도
                        init();

                        success = _connection != null && _connection.IsStarted;

                        if (success)
                        {
                            _isReconnecting = false;
                            LogUtil.Instance().Log("MQ reconnected.");
                        }
                    }
                    catch (Exception e)
                    {
                        LogUtil.Instance().Log(
                            $"MQ reconnect failed: {e.Message}. Retrying...");
                    }
                }

                // The next attempt is scheduled outside the lock, so retries form an unbounded
                // chain of five-second waits.
                if (!success && !_isStopped)
                    ScheduleReconnect();
            });
        }

        /// <summary>
        /// Closes the consumers before the session and the session before the connection, each in
        /// its own try so one failure does not skip the rest. It then nulls the fields so init's
        /// already-connected check fails and a fresh connection is built.
        /// </summary>
        private static void CleanupResources()
        {
            try { _consumer?.Close(); } catch { }
            try { _notiConsumer?.Close(); } catch { }
            try { _session?.Close(); } catch { }
            try { _connection?.Close(); } catch { }

            _consumer = null;
            _notiConsumer = null;
            _session = null;
            _connection = null;
        }

        public static Mqtt singleTon;
        /// <summary>
        /// Double-checked creation under _lock, so concurrent first calls share one instance.
        /// </summary>
        public static Mqtt Instance()
        {
            if (singleTon == null)
            {
                lock (_lock)
                {
                    if (singleTon == null)
                        singleTon = new Mqtt();
                }
            }
            return singleTon;
        }

        /// <summary>
        /// Setting _isStopped under the lock also stops a retry that is still waiting, since it
        /// checks the flag once it takes the lock.
        /// </summary>
        public static void UnSubscribe()
        {
            lock (_lock)
            {
                // 자동 재연결 중단
                if (singleTon != null)
                {
                    singleTon._isStopped = true;
                    singleTon._isReconnecting = false;
                }

                CleanupResources();
                LogUtil.Instance().Log("Unsubscribed and cleaned up resources.");
            }
        }

        /// <summary>
        /// Each On method raises its event before logging, so the log line appears only after every
        /// handler has returned without throwing.
        /// </summary>
        protected virtual void OnAddNotiSubscribe(object data)
        {
            AddNotiSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnAddNotiSubscribe invoked.");
        }

        protected virtual void OnAddOrdSubscribe(object data)
        {
            AddOrdSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnAddOrdSubscribe invoked.");
        }

        protected virtual void OnOrdManageSubscribe(object data)
        {
            OrdManageSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnOrdManageSubscribe invoked.");
        }

        protected virtual void OnSetOrdSubscribe(object data)
        {
            SetOrdSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnSetOrdSubscribe invoked.");
        }

        protected virtual void OnSetOrdStaSubscribe(object data)
        {
            SetOrdStaSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnSetOrdStaSubscribe invoked.");
        }

        protected virtual void OnWrapAlarmSendSubscribe(object data)
        {
            WrapAlarmSendSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnWrapAlarmSendSubscribe invoked.");
        }

        protected virtual void OnSetShopSubscribe(object data)
        {
            SetShopSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnSetShopSubscribe invoked.");
        }

        protected virtual void OnSetRiderSubscribe(object data)
        {
            SetRiderSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnSetRiderSubscribe invoked.");
        }

        protected virtual void OnSetMallOrdStatusSubscribe(object data)
        {
            SetMallOrdStatusSubscribe?.Invoke(this, new MqttEventArgs(data));
            LogUtil.Instance().Log("OnSetMallOrdStatusSubscribe invoked.");
        }
    }
}
