/*
 * Drives the login form. It signs in either with a token saved in HKCU\milaZa\Login or with the
 * typed ID and password, both sent as a JSON POST to the server named by the LoginApiUrl setting.
 * A successful login stores the returned UserInfo and a generated uuid in
 * Application.Current.Properties and loads shop data. It then runs Mqtt.Instance().init() on a
 * BackgroundWorker; when that finishes, Main opens and the login window and DongleWindow close.
 * The registry values AutoLogin, loginToken, userId and loginId decide whether the next start
 * signs in by itself or only fills in the ID. DoLogin tries the saved token first and falls back
 * to the credentials, deleting the token if it fails.
 */
using System;
using System.Windows.Input;
using Microsoft.Win32;
using milaZa.model;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using milaZa.page;
using milaZa.modal;
using milaZa.Network;
using System.Windows;
using System.Reflection;
using System.ComponentModel;
using System.Net.Mail;

namespace milaZa.viewModel
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Read once from the app config; "/login" and "/login/token" are appended to it for the
        /// two requests.
        /// </summary>
        private readonly string baseUrl = System.Configuration.ConfigurationManager.AppSettings["LoginApiUrl"];
        private string pwd;

        // login Error
        public string LoginErrorText { get; set; } = "";
        public string Id { get; set; }
        /// <summary>
        /// Raises a change notification on every set. The login window's PasswordChanged handler
        /// fills it, because the password box cannot be bound.
        /// </summary>
        public string Pwd
        {
            get { return this.pwd; }
            set
            {
                this.pwd = value;
                OnPropertyChanged("Pwd");
            }
        }

        public string VersionText { get; } = $"{Assembly.GetExecutingAssembly().GetName().Version}";

        /// <summary>
        /// When true, a successful credential login saves Id as loginId; when false, it removes
        /// loginId.
        /// </summary>
        public bool IsStoreId { get; set; } = false;

        // 자동로그인 CheckBox - 초기값(true) 자동로그인 처리. (앱상점주님들 로그아웃 처리 했는데 다음에 켜면 바로 로그인해달라는 요청 사항)
        public bool IsAutoLogin { get; set; } = true;

        private string RandomID()
        {
            // Builds a 5-character suffix from the 62 letters and digits. The uuid becomes "p-" +
            // userId + suffix, so user 42 might get "p-42aB3xZ". A new Random is created on each
            // call.
            string text = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] array = new char[5];
            Random random = new Random();
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = text[random.Next(text.Length)];
            }
            return new string(array);
        }

        /// <summary>
        /// Shared worker for the credential path. While it is running the MQTT setup, IsBusy turns
        /// away further DoLogin calls.
        /// </summary>
        private System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();

        public ICommand DoLogin { get; set; }
        public ICommand AutoLoginChange { get; set; }

        public LoginViewModel()
        {
            DongleWindow.Instance().Visible();
            // Runs before any request is made, so the login calls can use TLS 1.2.
            SetTLS();

            DoLogin = new Command(ExcutedDoLogin, CanExcuted);
            AutoLoginChange = new Command(ExcutedAutoLoginChange, CanExcuted);

            DongleWindow.Instance().InVisible();
        }

        // 자동로그인 여부 저장
        private void ExcutedAutoLoginChange(object obj)
        {
            // Writes the current IsAutoLogin to the Login key, creating the keys if needed. The
            // bool is stored as text, which the login window reads back with Convert.ToBoolean.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey("milaZa");
            }
            RegistryKey loginKey = regKey.OpenSubKey("Login", true);
            if (loginKey == null)
            {
                loginKey = regKey.CreateSubKey("Login");
            }
            loginKey.SetValue("AutoLogin", IsAutoLogin);
        }
        private void InitShopData()
        {
            // Fetches the shop info and the bottom shop list synchronously and stores them in
            // application properties for later windows. It runs on the calling thread, before the
            // main window opens.
            MainApi mApi = new MainApi();
            var info = mApi.getShopInfo(0);
            Application.Current.Properties["shopInfo"] = info;
            Application.Current.Properties["bottomShopList"] = mApi.getBottomShopList();
        }

        // 저장된 로그인 토큰 읽기
        private string GetSavedToken(out int userId)
        {
            // Returns null with userId 0 when the key, the subkey or the token is missing; the
            // null-conditional calls cover each missing level. Whenever a token exists, userId is
            // expected to be a stored int.
            userId = 0;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa");
            RegistryKey loginKey = regKey?.OpenSubKey("Login");

            if (loginKey?.GetValue("loginToken") == null) return null;

            var savedToken = loginKey.GetValue("loginToken") as string;
            userId = (int)loginKey.GetValue("userId");
            return savedToken;
        }

        // 로그인 토큰 저장
        private void SaveToken(string token, int userId)
        {
            // Creates the milaZa and Login keys as needed. userId is written as an int so later
            // reads can cast it directly.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey("milaZa");
            }
            RegistryKey loginKey = regKey.OpenSubKey("Login", true);
            if (loginKey == null)
            {
                loginKey = regKey.CreateSubKey("Login");
            }
            loginKey.SetValue("loginToken", token);
            loginKey.SetValue("userId", userId);
        }

        // 로그인 토큰 삭제 (만료 시)
        private void DeleteSavedToken()
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
            // Passing false to DeleteValue ignores values that are absent, and a missing key skips
            // both deletions, so calling this again does no harm.
            RegistryKey loginKey = regKey?.OpenSubKey("Login", true);

            loginKey?.DeleteValue("loginToken", false);
            loginKey?.DeleteValue("userId", false);
        }

        // 로그인 시도
        private void ExcutedDoLogin(object obj)
        {
            // Ignores the command while the worker from an earlier credential login is still
            // running.
            if (worker.IsBusy)
            {
                return;
            }
            DongleWindow.Instance().Visible();
            try
            {
                // 1. 저장된 토큰으로 먼저 시도
                int savedUserId;
                // The saved token is tried even when the user has typed an ID and password. Only a
                // failed token call falls through to those credentials, after the old token is
                // removed.
                string savedToken = GetSavedToken(out savedUserId);

                if (!string.IsNullOrEmpty(savedToken))
                {
                    bool tokenValid = TryLoginByToken(savedToken, savedUserId, obj);
                    if (tokenValid)
                    {
                        return; // 토큰 로그인 성공
                    }
                    // 토큰 만료 → 저장된 토큰 삭제
                    DeleteSavedToken();
                }
                // 토큰 없음 또는 만료 → ID/PW 로그인
                DoLoginWithCredentials(obj);
            }
            catch (Exception ex)
            {
                // Errors that the two login paths do not catch themselves are only logged here.
                LogUtil.Instance().Log($"{ex}");
            }

        }

        // 토큰으로 로그인
        private bool TryLoginByToken(string loginToken, int userId, object obj)
        {
            // obj is the window passed to the command; if it is null, only the final close is
            // skipped.
            System.Windows.Window window = obj as System.Windows.Window;
            var request = new LoginByTokenRequest { userId = userId };
            string jsonData = JsonConvert.SerializeObject(request);
            // The token travels as a bearer value in the Authorization header, and the body
            // carries only the userId.
            string url = baseUrl + "/login/token";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.Headers["Authorization"] = "Bearer " + loginToken;
                // Redirects are not followed, and the request gives up after 10 seconds.
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.Timeout = 10000;

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonData);
                    streamWriter.Flush();
                    // The body must be complete before GetResponse sends the request, which is why
                    // it is flushed and closed first. Any error status then makes GetResponse
                    // throw a WebException, handled below.
                    streamWriter.Close();
                    var response = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        var userInfo = JsonConvert.DeserializeObject<UserInfo>(result);
                        Application.Current.Properties["userInfo"] = userInfo;
                        // The response replaces the session data with the user info, a fresh uuid
                        // and shop data. The refreshed token is then saved whether or not
                        // auto-login is on.
                        Application.Current.Properties["uuid"] = $"p-{userInfo.userId}{RandomID()}";
                        InitShopData();

                        // 갱신된 토큰 저장
                        SaveToken(userInfo.token, userInfo.userId);

                        // The MQTT setup runs off the UI thread. This worker is created on the UI
                        // thread, so its completion handler runs there and can open Main and close
                        // windows.
                        BackgroundWorker mqttHandler = new BackgroundWorker();
                        mqttHandler.DoWork += delegate (object sender, DoWorkEventArgs e)
                        {
                            Mqtt.Instance().init();
                        };
                        mqttHandler.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                        {
                            Main mainWindow = new Main();
                            mainWindow.Show();
                            DongleWindow.Instance().Close();
                            window?.Close();
                        };
                        mqttHandler.RunWorkerAsync();
                        // Returns true as soon as the worker starts, before the MQTT setup has
                        // finished.
                        return true;
                    }
                }
            }
            catch (WebException ex)
            {
                // Any exception, including one from parsing or InitShopData, counts as a token
                // failure, so the caller deletes the saved token.
                LogUtil.Instance().Log($"error in TryLoginByToken : {ex}\t url : POST \t {url} \t Body : {jsonData}");
                return false; // 401, 500 등 → 토큰 실패
            } catch (Exception ex)
            {
                LogUtil.Instance().Log($"unexpected error in TryLoginByToken : {ex}\t url : POST \t {url} \t Body : {jsonData}");
                return false; // 토큰 실패
            }
        }

        // ID/PW로 로그인
        private void DoLoginWithCredentials(object obj)
        {
            // Same re-entry guard as in ExcutedDoLogin, since this method is also reached
            // directly.
            if (worker.IsBusy) return;
            System.Windows.Window window = obj as System.Windows.Window;
            // Id and Pwd are sent exactly as typed; a null value is serialized as JSON null.
            var request = new LoginRequest { loginPassword = Pwd, loginId = Id };
            string jsonData = JsonConvert.SerializeObject(request);
            // Failures before the inner try, such as having no connection when opening the request
            // stream, reach the outer catch and show the connection message.
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(baseUrl + "/login");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.Timeout = 10000;

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(jsonData);
                    streamWriter.Flush();
                    streamWriter.Close();
                    try
                    {
                        // An error status such as 401 or 500 throws a WebException here, which is
                        // reported as a wrong ID or password.
                        HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                        using (var streamReader = new StreamReader(response.GetResponseStream()))
                        {
                            var result = streamReader.ReadToEnd();
                            var userInfo = JsonConvert.DeserializeObject<UserInfo>(result);
                            Application.Current.Properties["userInfo"] = userInfo;

                            // userInfo 저장
                            RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
                            if (regKey == null)
                            {
                                regKey = Registry.CurrentUser.CreateSubKey("milaZa");
                            }
                            RegistryKey loginKey = regKey.OpenSubKey("Login", true);
                            if (loginKey == null)
                            {
                                loginKey = regKey.CreateSubKey("Login");
                            }
                            // DeleteValue without a flag throws when the value is absent, so the
                            // empty catch turns removing a missing loginId into a no-op.
                            if (IsStoreId)
                            {
                                loginKey.SetValue("loginId", Id);
                            }
                            else
                            {
                                try { loginKey.DeleteValue("loginId"); } catch { }
                            }
                            // Auto-login decides whether the returned token and userId are kept
                            // for the next start or removed.
                            if (IsAutoLogin)
                            {
                                SaveToken(userInfo.token, userInfo.userId);
                            }
                            else
                            {
                                try
                                {
                                    loginKey.DeleteValue("loginToken");
                                    loginKey.DeleteValue("userId");
                                }
                                catch { }
                            }
                            Application.Current.Properties["uuid"] = $"p-{userInfo.userId}{RandomID()}";

                            InitShopData();
                            // Handlers are attached to the shared worker at this point. On
                            // completion, Main opens and the login and indicator windows close.
                            worker.DoWork += delegate (object sender, DoWorkEventArgs e)
                            {
                                Mqtt.Instance().init();
                            };
                            worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                            {
                                Main mainWindow = new Main();
                                mainWindow.Show();
                                window?.Close();
                                DongleWindow.Instance().Close();
                            };
                            worker.RunWorkerAsync();
                        }
                    } catch (WebException ex)
                    {
                        LogUtil.Instance().Log($"error in DoLoginWithCredentials : {ex}");
                        // Shows the error text under the form and hides the indicator so the user
                        // can try again.
                        LoginErrorText = "아이디 또는 비밀번호를 확인해주세요";
                        OnPropertyChanged("LoginErrorText");
                        DongleWindow.Instance().InVisible();
                    }
                }
            } catch
            {
                // Any other failure ends here with a connection message, including non-web
                // exceptions thrown on the success path.
                DongleWindow.Instance().InVisible();
                MessageBox.Show("인터넷 연결을 확인해주세요");
             }

            return;
        }

        /// <summary>
        /// Called by the login window on load when a saved token exists. If the token call fails,
        /// the token and userId are deleted and the last saved loginId is read. Then, on the UI
        /// thread, the indicator is hidden, the ID field is filled and a message is shown over the
        /// window before it is reactivated.
        /// </summary>
        internal void LoginByToken(string loginToken, int userId, object obj)
        {
            System.Windows.Window window = obj as System.Windows.Window;
            DongleWindow.Instance().Visible();
            bool tokenOk = TryLoginByToken(loginToken, userId, obj);
            if (!tokenOk)
            {
                // 토큰 만료 → 저장된 토큰 삭제 + 마지막 로그인 ID 복원
                DeleteSavedToken();
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey("milaZa")?.OpenSubKey("Login");
                var savedId = regKey?.GetValue("loginId") as string;

                // 스플래시 닫기 + 에러 메시지
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DongleWindow.Instance().InVisible();
                    // ID는 마지막에 저장된 값으로 복원
                    if (!string.IsNullOrEmpty(savedId))
                    {
                        Id = savedId;
                        OnPropertyChanged("Id");
                    }
                    MessageBox.Show(window, "토큰이 만료되었습니다. 아이디와 비밀번호를 입력해주세요.");
                    window?.Activate();
                });
            }
        }

        // 이전 버전(.net framework 4.7 이하) 사용자 대비 TLS1.2 (HTTPS ~/login  API) 로그인 처리를 위해서 설정
        private void SetTLS()
        {
            DongleWindow.Instance().Visible();
            try
            {
                // ServicePointManager is process-wide, so this leaves TLS 1.2 as the only protocol
                // for every later HttpWebRequest in the app; a failure is only logged.
                System.Net.ServicePointManager.SecurityProtocol =
                SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                LogUtil.Instance().Log($"TLSSetError : {ex}");
            }
            finally
            {
                DongleWindow.Instance().InVisible();
            }
        }

    }
}
