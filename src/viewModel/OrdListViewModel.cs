/*
 * Keeps an order list for a WPF view in step with the server and with other open order lists. The
 * constructor loads shop data, builds the commands and subscribes to MQTT and in-process events.
 * Every incoming message is reduced to its "Data" node and applied to the matching OrdItem. User
 * actions run dialogs on the UI thread and server calls in BackgroundWorkers, then rebroadcast
 * status changes through InnerEvent so sibling lists update too. The paging state (pageIdx, isEnd,
 * lmtCnt) is shared by the initial load, incremental loads, pushed inserts and the one-item
 * backfill after removals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using milaZa.Network;
using milaZa.model;
using milaZa.modal;
using Microsoft.Win32;


namespace milaZa.viewModel
{
    /// <summary>
    /// Each instance shows only the orders whose status is in OrdTpcd and whose delivery type is in
    /// deliTpcd; several instances can coexist and talk through the InnerEvent singleton.
    /// </summary>
    class OrdListViewModel : BaseViewModel
    {
        public ICommand RegistOrder { get; set; }
        public ICommand PrintOrder { get; set; }
        public ICommand FinishOrder { get; set; }
        public ICommand ClickDeliCheck { get; set; }
        public ICommand ClickWrapCheck { get; set; }
        public ICommand SendWrapCmpl { get; set; }
        public ICommand CallRider { get; set; }
        /// <summary>
        /// Delivery-type filter sent with every list request; the two checkbox commands add or
        /// remove 1 and 2 and then reload.
        /// </summary>
        public List<int> deliTpcd { get; set; } = new List<int> { 1, 2 };
        public MainApi mainApi = new MainApi();
        public ShopInfo shopInfo { get; set; }
        public ObservableCollection<OrdItem> OrdList { get; set; } = new ObservableCollection<OrdItem>();
        private ObservableCollection<BottomShopItem> BottomShopList { get; set; } = new ObservableCollection<BottomShopItem>();
        public Window window { get; set; }
        /// <summary>
        /// Set once a page comes back shorter than lmtCnt or a backfill finds nothing; while true,
        /// LoadAdditOrdList and the backfill in SetOrdStaAction make no request.
        /// </summary>
        public bool isEnd;
        public int shopId;
        /// <summary>
        /// Next page number to request; it is reset to 1 by ReloadOrdList and advanced after each
        /// full page.
        /// </summary>
        public int pageIdx = 1;
        /// <summary>
        /// Page size used for every paged request and for the page arithmetic when a pushed order
        /// is inserted.
        /// </summary>
        int lmtCnt = 20;
        /// <summary>
        /// Static, so every instance shares one handle to the per-user registry key that holds the
        /// comma-separated shop ids allowed to raise new-order alerts.
        /// </summary>
        private static RegistryKey AlarmShopReg;

        /// <summary>
        /// Order statuses this list displays; a status update outside this set removes the order
        /// from the list.
        /// </summary>
        public int[] OrdTpcd { get; set; }

        public OrdListViewModel(int[] ordTpcd)
        {
            OrdTpcd = ordTpcd;
            // Both the shop info and the bottom shop list come from
            // Application.Current.Properties, so they are shared by every window of the
            // application.
            shopInfo = Application.Current.Properties["shopInfo"] as ShopInfo;
            // The bottom shop list is fetched from the server only for the first instance; later
            // instances reuse the cached collection.
            if (Application.Current.Properties.Contains("bottomShopList"))
            {
                BottomShopList = Application.Current.Properties["bottomShopList"] as ObservableCollection<BottomShopItem>;
            }
            else
            {
                BottomShopList = mainApi.getBottomShopList();
                Application.Current.Properties["bottomShopList"] = BottomShopList;
            }
            RegistOrder = new Command(RegistOrderAction, CanExcuted);
            PrintOrder = new Command(PrintOrderAction, CanExcuted);
            ClickWrapCheck = new Command(ClickWrapCheckAction, CanExcuted);
            ClickDeliCheck = new Command(ClickDeliCheckAction, CanExcuted);
            FinishOrder = new Command(FinishOrderAction, CanExcuted);
            SendWrapCmpl = new Command(SendTakeOutReadyAction, CanExcuted);
            CallRider = new Command(CallRiderAction, CanExcuted);

            // Only shop type 1 filters alerts by shop, so only it needs the registry key. On first
            // creation the key is seeded with all bottom shop ids, which means every shop alerts
            // by default.
            if (shopInfo.shopType == 1)
            {
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
                if (registryKey == null)
                {
                    registryKey = Registry.CurrentUser.CreateSubKey("milaZa");
                }
                AlarmShopReg = registryKey.OpenSubKey("AlarmShopReg", true);
                if (AlarmShopReg == null)
                {
                    AlarmShopReg = registryKey.CreateSubKey("AlarmShopReg");
                    var ids = BottomShopList.Select(x => x.id).ToList();
                    AlarmShopReg.SetValue("ShopIds", String.Join(",", ids.Select(i => i.ToString()).ToArray()));
                }
                registryKey.Close();
            }

            // Handlers are attached to singletons, so they keep this instance alive and keep
            // firing until UnSubscribeEvent removes them.
            Mqtt.Instance().SetOrdStaSubscribe += SetOrdStaAction;
            Mqtt.Instance().SetOrdSubscribe += SetOrdAction;
            Mqtt.Instance().AddOrdSubscribe += OrdListAddOrdAction;
            Mqtt.Instance().WrapAlarmSendSubscribe += WrapCmplAlarmAction;
            Mqtt.Instance().SetRiderSubscribe += SetRiderAction;
            InnerEvent.Instance().OrdEvent += SetOrdStaAction;
            InnerEvent.Instance().SetRidrEvent += SetRiderAction;
            InnerEvent.Instance().WrapSendEvent += WrapCmplAlarmAction;
        }

        /// <summary>
        /// Asks for a delivery method and then either calls a rider or turns the order into a
        /// pickup. For example, DeliWayCode 0 leads to PutOrdStaPkup, status 3 and cleared agency
        /// fields, while any non-zero code leads to PostCallRider and agencyAllocateType 1.
        /// </summary>
        public void CallRiderAction(object obj)
        {
            OrdItem data = (OrdItem)obj;

            ModalWindow modalWind = new ModalWindow(window)
            {
                ModalType = 3,
                shopId = data.shopId
            };
            // ShowDialog blocks here on the UI thread, so the worker below starts only after the
            // user has closed the dialog.
            bool? modal = modalWind.ShowDialog();
            DongleWindow.Instance().Visible();

            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                // When the dialog is closed without confirming, the worker does nothing and only
                // hides the DongleWindow.
                if (modal == true)
                {
                    if (modalWind.DeliWayCode != 0)
                    {
                        if (mainApi.PostCallRider(data.id, data.shopId, modalWind.DeliWayCode, modalWind.DeliArriveTime))
                        {
                            // The order is changed locally only when the server call returns true.
                            data.agencyType = modalWind.DeliWayCode;
                            data.agencyAllocateType = 1;
                        }
                    }
                    else
                    {
                        if (mainApi.PutOrdStaPkup(data.id, data.completeTime))
                        {
                            data.agencyType = 0;
                            data.agencyAllocateType = 0;
                            data.orderStatus = 3;
                        }
                    }
                }
            };
            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Handles a wrap-complete alarm push. It counts an extra alarm locally only when the
        /// server's count differs from the local one.
        /// </summary>
        void WrapCmplAlarmAction(object sender, Object data)
        {
            // The payload object is serialized and parsed again so that its "Data" node can be
            // read whatever runtime type it arrived as. The other message handlers do the same.
            var mqttDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            var mqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(mqttDataStr)["Data"];
            SendWrapCmplAlarmMessage SendedOrd = mqttData_Data.ToObject<SendWrapCmplAlarmMessage>();

            OrdItem Ord = OrdList.FirstOrDefault(x => x.id == SendedOrd.orderId);
            if (Ord == null)
            {
                return;
            }

            OrdDetailData ordDetailData = mainApi.getOrdDetail(Ord.id);
            if (Ord.id == SendedOrd.orderId)
            {
                // The local count moves by one per message, even when the server count differs by
                // more. Example: SendTakeOutReadyAction raises the local count from 0 to 1; the
                // echoed event then finds a server count of 1 and adds nothing, so the count is
                // not raised twice.
                if (ordDetailData.wrapAlarmPushCount != Ord.wrapAlarmPushCount)
                {
                    Ord.wrapAlarmPushCount++;
                }
            }
        }

        /// <summary>
        /// Sends a "ready for pickup" alarm at most three times per order; once wrapAlarmPushCount
        /// reaches 3 the command does nothing.
        /// </summary>
        public void SendTakeOutReadyAction(object obj)
        {
            OrdItem data = (OrdItem)obj;

            if (data.wrapAlarmPushCount < 3)
            {
                ModalWindow modalWind = new ModalWindow(window)
                {
                    ModalType = 2
                };
                bool? modal = modalWind.ShowDialog();
                DongleWindow.Instance().Visible();

                BackgroundWorker backWorker = new BackgroundWorker();
                backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
                {
                    if (modal == true)
                    {
                        // An order still in status 2 is first marked wrap-complete (status 4) and
                        // that change is broadcast. If the call fails, the worker returns without
                        // sending the alarm.
                        if (data.orderStatus == 2)
                        {
                            if (mainApi.PutOrdStaWrapCmpl(data.id, Convert.ToInt32(data.completeTime)))
                            {
                                data.orderStatus = 4;
                                data.wrapCompleteDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                Dictionary<string, object> Args = new Dictionary<string, object>();
                                Args["orderId"] = data.id;
                                Args["completeTime"] = data.completeTime;
                                Args["orderStatus"] = 4;
                                InnerEvent.Instance().TriggerOrdEvent(Args);
                            }
                            else
                            {
                                return;
                            }
                        }
                        // Runs for orders that are already past status 2 and after a successful
                        // wrap-complete call.
                        var postWrapPush = mainApi.PostWrapPush(data.id);
                        if (postWrapPush)
                        {
                            data.wrapAlarmPushCount++;
                            OnPropertyChanged("OrdList");
                            Dictionary<string, object> Args = new Dictionary<string, object>();
                            Args["orderId"] = data.id;
                            // Other lists receive this through WrapCmplAlarmAction, which checks
                            // the server's count before raising their local counts.
                            InnerEvent.Instance().TriggerWrapSendEvent(Args);
                        }
                    }
                };

                backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
                {
                    DongleWindow.Instance().InVisible();
                };
                backWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Adds a newly placed order pushed over MQTT to the top of the list when it passes the
        /// service-type filter, the per-shop alert filter and this list's status and delivery-type
        /// filters.
        /// </summary>
        void OrdListAddOrdAction(object sender, Object data)
        {
            var mqttDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            var mqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(mqttDataStr)["Data"];
            AddOrderMessage Ord_Status = mqttData_Data.ToObject<AddOrderMessage>();
            OrdItem ListItem;
            // Messages with any serviceType other than 1 are dropped.
            if (Ord_Status.serviceType != 1) return;
            if (shopInfo.shopType == 1)
            {
                // Rebuilds the shared registry handle if it is missing, using the same
                // open-or-create steps and the same seeding as the constructor.
                if (AlarmShopReg == null)
                {
                    RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("milaZa", true);
                    if (registryKey == null)
                    {
                        registryKey = Registry.CurrentUser.CreateSubKey("milaZa");
                    }
                    AlarmShopReg = registryKey.OpenSubKey("AlarmShopReg", true);
                    if (AlarmShopReg == null)
                    {
                        AlarmShopReg = registryKey.CreateSubKey("AlarmShopReg");
                        var ids = BottomShopList.Select(x => x.id).ToList();
                        AlarmShopReg.SetValue("ShopIds", String.Join(",", ids.Select(i => i.ToString()).ToArray()));
                    }
                    registryKey.Close();
                }
                var alarmIdsStr = AlarmShopReg.GetValue("ShopIds") as string;
                List<int> alarmIds = new List<int>();
                // Entries that fail to parse are skipped, so "3, x,5" gives the ids 3 and 5. An
                // empty or blank value is replaced by all bottom shop ids, which are written back
                // to the registry.
                if (!string.IsNullOrEmpty(alarmIdsStr) && alarmIdsStr.Trim() != string.Empty)
                {
                    foreach (string alarmIdStr in alarmIdsStr.Split(','))
                    {
                        int alarmIdInt;
                        if (int.TryParse(alarmIdStr.Trim(), out alarmIdInt))
                        {
                            alarmIds.Add(alarmIdInt);
                        }
                    }
                }
                else
                {
                    alarmIds = BottomShopList.Select(x => x.id).ToList();
                    AlarmShopReg.SetValue("ShopIds", String.Join(",", alarmIds.Select(i => i.ToString()).ToArray()));
                }
                // 알림 설정이 없는 매장인 경우 return
                if (!alarmIds.Contains(Ord_Status.shopId))
                {
                    return;
                }
            }

            // New orders arrive in status 1, so only lists that display status 1 accept them.
            if (OrdTpcd.Contains(1))
            {
                if (deliTpcd.Contains(Ord_Status.deliveryType))
                {
                    ListItem = new OrdItem();
                    ListItem.roadAddress = Ord_Status.address;
                    ListItem.createDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    ListItem.orderStatus = 1;
                    ListItem.id = Ord_Status.orderId;
                    ListItem.shopId = Ord_Status.shopId;
                    ListItem.topShopId = Ord_Status.topShopId;
                    ListItem.productName = new String[] { Ord_Status.productTitle };
                    ListItem.shopName = Ord_Status.shopName;
                    ListItem.shopMemo = Ord_Status.shopMemo;
                    ListItem.paymentType = Ord_Status.paymentType;
                    ListItem.deliveryType = Ord_Status.deliveryType;
                    ListItem.totalCost = Ord_Status.totalCost;

                    // The collection is bound to the UI, so the insert and the paging fix-up run
                    // through DispatcherService.
                    DispatcherService.Invoke(() =>
                    {
                        OrdList.Insert(0, ListItem);
                        // Once the list goes past the first page, the newest item is inserted and
                        // the last item is dropped, so the list keeps whole pages. Example: 20
                        // items plus 1 gives 21, so pageIdx = 21/20+1 = 2; 21 > 20, so the last
                        // item is removed and isEnd is cleared. On the first page (for example 5
                        // items) nothing is dropped.
                        pageIdx = OrdList.Count / lmtCnt + 1;
                        if (OrdList.Count % lmtCnt == 0)
                        {
                            pageIdx++;
                        }
                        if (OrdList.Count > (pageIdx - 1) * lmtCnt)
                        {
                            if (pageIdx != 1)
                            {
                                OrdList.RemoveAt(OrdList.Count - 1);
                                isEnd = false;
                            }
                        }
                        OnPropertyChanged("OrdList");
                    });
                }
            }
        }

        /// <summary>
        /// Applies a rider-status push. The incoming riderStatus is stored as agencyAllocateType,
        /// and status 3 also resets agencyType to 0.
        /// </summary>
        void SetRiderAction(object sender, Object data)
        {
            string MqttDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            var MqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(MqttDataStr)["Data"];
            SetRiderMessage RidrData = MqttData_Data.ToObject<SetRiderMessage>();

            OrdItem Ord = OrdList.FirstOrDefault(x => x.id == RidrData.orderId);

            // The raw payload is logged before the lookup, so messages for orders not in this list
            // are logged too.
            LogUtil.Instance().Log($"SetRiderAction : {MqttDataStr}");

            if (Ord == null)
            {
                return;
            }

            if (RidrData.riderStatus != Ord.agencyAllocateType)
            {
                Ord.agencyAllocateType = RidrData.riderStatus;
                Ord.agencyType = RidrData.riderStatus == 3 ? 0 : RidrData.agencyType;
            }
        }

        /// <summary>
        /// Applies an order-status change from MQTT or from another list through InnerEvent. It
        /// updates the order in place, or removes it when the new status no longer belongs to this
        /// list.
        /// </summary>
        public void SetOrdStaAction(Object sender, Object data)
        {
            var mqttDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(data);
            var mqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(mqttDataStr)["Data"];
            SetOrderStatusMessage OrdData = mqttData_Data.ToObject<SetOrderStatusMessage>();
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            OrdItem Ord = OrdList.FirstOrDefault(x => x.id == OrdData.orderId);
            if (Ord == null)
            {
                return;
            }
            // The order has moved to a status this list does not show. The list is then topped up
            // by one order: with offset OrdList.Count+1 and size 1, the request returns the next
            // item after the ones shown.
            if (!OrdTpcd.Contains(OrdData.orderStatus))
            {
                DispatcherService.Invoke(() =>
                {
                    OrdList.Remove(Ord);
                    OnPropertyChanged("OrdList");
                });
                if (!isEnd)
                {
                    ObservableCollection<OrdItem> LoadItems = new ObservableCollection<OrdItem>();
                    if (shopInfo.shopType == 4)
                    {
                        LoadItems = mainApi.getOrdList(OrdTpcd, deliTpcd, OrdList.Count + 1, 1);
                    }
                    else
                    {
                        LoadItems = mainApi.getStoreOrdList(OrdTpcd, deliTpcd, OrdList.Count + 1, 1);
                    }
                    // An empty backfill means the server has no more items, so later incremental
                    // loads are skipped.
                    if (LoadItems.Count < 1)
                    {
                        isEnd = true;
                        return;
                    }
                    DispatcherService.Invoke(() =>
                    {
                        OrdList.Add(LoadItems[0]);
                        OnPropertyChanged("OrdList");
                    });
                }
            }
            else
            {
                if (OrdTpcd.Contains(OrdData.orderStatus))
                {
                    // Fields change only when the status really changed, so an echo of this list's
                    // own broadcast does not overwrite times that were already set.
                    // cookStartDateTime is stamped only on the move to status 2.
                    if(Ord.orderStatus != OrdData.orderStatus)
                    {
                        if (OrdData.orderStatus == 2)
                        {
                            Ord.cookStartDateTime = now;
                        }
                        Ord.cancelReason = OrdData.cancelReason;
                        Ord.cancelType = Convert.ToInt32(OrdData.cancelType);
                        Ord.completeTime = OrdData.completeTime;
                        Ord.orderStatus = OrdData.orderStatus;
                    }
                }
                // Statuses 5, 6 and 7 leave the list even when this list includes them in OrdTpcd.
                if (OrdData.orderStatus == 6 || OrdData.orderStatus == 5 || OrdData.orderStatus == 7)
                {
                    DispatcherService.Invoke(() =>
                    {
                        OrdList.Remove(Ord);
                        OnPropertyChanged("OrdList");
                    });
                }
            }
        }
        /// <summary>
        /// Copies a changed detail address onto the matching order. The change notification is
        /// raised even when no order matched.
        /// </summary>
        public void SetOrdAction(Object sender, Object data)
        {
            var mqttData_Data = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(data))["Data"];
            SetOrderMessage ChangeData = mqttData_Data.ToObject<SetOrderMessage>();
            OrdItem Ord = this.OrdList.FirstOrDefault(x => x.id == ChangeData.orderId);
            if (Ord != null)
            {
                Ord.addressDetail = ChangeData.addressDetail;
            }
            OnPropertyChanged("OrdList");
        }

        /// <summary>
        /// Toggles delivery type 2 in the filter to match the checkbox. An indeterminate (null)
        /// state leaves the filter as it is, but the list is reloaded in every case.
        /// </summary>
        private void ClickWrapCheckAction(Object obj)
        {
            CheckBox checkBox = obj as CheckBox;
            if (checkBox.IsChecked == true)
            {
                if (!deliTpcd.Contains(2))
                {
                    deliTpcd.Add(2);
                }
            }
            else
            {
                if (checkBox.IsChecked == false)
                {
                    if (deliTpcd.Contains(2))
                    {
                        deliTpcd.Remove(2);
                    }
                }
            }

            ReloadOrdList();
        }

        /// <summary>
        /// Same as ClickWrapCheckAction but for delivery type 1.
        /// </summary>
        private void ClickDeliCheckAction(Object obj)
        {
            CheckBox checkBox = obj as CheckBox;
            if (checkBox.IsChecked == true)
            {
                if (!deliTpcd.Contains(1))
                {
                    deliTpcd.Add(1);
                }
            }
            else
            {
                if (checkBox.IsChecked == false)
                {
                    if (deliTpcd.Contains(1))
                    {
                        deliTpcd.Remove(1);
                    }
                }
            }

            ReloadOrdList();
        }

        /// <summary>
        /// Completes an order: deliveryType 1 calls the delivery-complete endpoint and 2 the
        /// pickup-complete endpoint; any other type leaves result false and changes nothing.
        /// </summary>
        private void FinishOrderAction(Object obj)
        {
            OrdItem data = obj as OrdItem;
            bool result = false;

            DongleWindow.Instance().Visible();

            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                if (data.deliveryType == 1)
                {
                    result = mainApi.PutOrdStaDeliCmpl(data.id, data.completeTime);
                }
                else if (data.deliveryType == 2)
                {
                    result = mainApi.PutOrdStaPkupCmpl(data.id, data.completeTime);
                }
                if (result == true)
                {
                    DispatcherService.Invoke(() =>
                    {
                        OrdList.Remove(data);
                        OnPropertyChanged("OrdList");
                    });
                    Dictionary<string, object> Args = new Dictionary<string, object>();
                    Args["orderId"] = data.id;
                    Args["completeTime"] = data.completeTime;
                    // The status broadcast to other lists is 6 for delivery and 5 for pickup, and
                    // SetOrdStaAction removes both from any list showing them.
                    Args["orderStatus"] = (data.deliveryType == 1) ? 6 : 5;
                    InnerEvent.Instance().TriggerOrdEvent(Args);
                }
            };

            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Appends the next page to the list. A page shorter than lmtCnt marks the end; a full page
        /// advances pageIdx.
        /// </summary>
        public void LoadAdditOrdList()
        {
            DongleWindow.Instance().Visible();
            // 쓰레드 작업
            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                if (isEnd)
                {
                    return;
                }

                ObservableCollection<OrdItem> LoadItems;
                if (shopInfo.shopType == 4)
                {
                    LoadItems = mainApi.getOrdList(OrdTpcd, deliTpcd, pageIdx, lmtCnt);
                }
                else
                {
                    LoadItems = mainApi.getStoreOrdList(OrdTpcd, deliTpcd, pageIdx, lmtCnt);
                }

                DispatcherService.Invoke(() =>
                {
                    // A new collection replaces the bound one instead of adding to it, so
                    // OnPropertyChanged is needed for the view to pick up the new instance.
                    OrdList = new ObservableCollection<OrdItem>(OrdList.ToList().Concat(LoadItems.ToList()));
                    OnPropertyChanged("OrdList");
                    if (LoadItems.Count < lmtCnt)
                    {
                        isEnd = true;
                    }
                    else
                    {
                        pageIdx += 1;
                    }
                });
            };
            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Resets paging and loads page 1 from scratch. The filter checkboxes call it, and it works
        /// for both shop type 4 and store endpoints.
        /// </summary>
        public void ReloadOrdList()
        {
            DongleWindow.Instance().Visible();
            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                isEnd = false;
                pageIdx = 1;

                ObservableCollection<OrdItem> LoadItems;
                if (shopInfo.shopType == 4)
                {
                    LoadItems = mainApi.getOrdList(OrdTpcd, deliTpcd, pageIdx, lmtCnt);
                }
                else
                {
                    LoadItems = mainApi.getStoreOrdList(OrdTpcd, deliTpcd, pageIdx, lmtCnt);
                }

                DispatcherService.Invoke(() =>
                {
                    OrdList.Clear();
                    // The bound collection is replaced by the loaded one. The end-of-list check
                    // below then reads the size of the new page, for example 20 items gives
                    // pageIdx 2 and fewer than 20 sets isEnd.
                    OrdList = LoadItems;
                    OnPropertyChanged("OrdList");

                });
                if (OrdList.Count < lmtCnt)
                {
                    isEnd = true;
                }
                else
                {
                    pageIdx += 1;
                }

            };
            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Accepts an order. The dialog comes prefilled with the shop's delivery and wrap times,
        /// each fetched with its own getShopInfo call. Confirming starts cooking and prints the
        /// order; closing with the cancel flag opens a cancel-reason dialog instead.
        /// </summary>
        public void RegistOrderAction(Object obj)
        {
            OrdItem data = (OrdItem)obj;

            if (this.window == null)
            {
                return;
            }

            ModalWindow modalWind = new ModalWindow(this.window);
            modalWind.ModalType = 1;
            modalWind.shopId = data.shopId;
            modalWind.deliTpcd = data.deliveryType;
            modalWind.DuringTime = mainApi.getShopInfo(data.shopId).deliveryCompleteTime;
            modalWind.WrapDuringTime = mainApi.getShopInfo(data.shopId).wrapCompleteTime;
            
            bool? modal = modalWind.ShowDialog();
            DongleWindow.Instance().Visible();

            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                if (modal == true)
                {
                    // DuringTime is read after the dialog closes, so it holds whatever value the
                    // user left in the dialog; it is sent to the server and also stored as
                    // completeTime.
                    bool result = mainApi.PutOrdStaCook(data.id, modalWind.DuringTime);
                    if (result)
                    {
                        data.cookStartDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        data.completeTime = modalWind.DuringTime;
                        data.orderStatus = 2;

                        Dictionary<string, object> Args = new Dictionary<string, object>();
                        Args["orderId"] = data.id;
                        Args["completeTime"] = modalWind.DuringTime;
                        Args["orderStatus"] = 2;

                        InnerEvent.Instance().TriggerOrdEvent(Args);
                    }
                    DongleWindow.Instance().InVisible();
                    // Printing is tried whenever the dialog was confirmed, whatever PutOrdStaCook
                    // returned. Deliveries print a receipt and pickups a wrap slip, each on its
                    // own Task so the worker does not wait for the printer.
                    try
                    {
                        OrdDetailData detailData = mainApi.getOrdDetail(data.id);
                        if (data.deliveryType == 1)
                        {
                            Task.Run(() =>
                            {
                                PrintAction.Instance().ReceiptPrintBtn_Click(detailData);
                            });
                        }

                        if (data.deliveryType == 2)
                        {
                            Task.Run(() =>
                            {
                                PrintAction.Instance().WrapPrintBtn_Click(detailData);
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        DispatcherService.Invoke(() => MessageBox.Show("주문 정보를 불러오지 못해 출력하지 못했습니다: " + ex.Message));
                    }
                }
                else
                {
                    // The second dialog uses modal type 4, or 7 for a delivery order that already
                    // has an agency assigned. It has to be created through DispatcherService
                    // because the worker thread cannot open windows.
                    if (modal == false && modalWind.IsCancel == true)
                    {
                        int modalType = 4;
                        if (data.deliveryType == 1 && data.agencyType != 0)
                        {
                            modalType = 7;
                        }
                        DongleWindow.Instance().InVisible();
                        DispatcherService.Invoke(() =>
                        {

                            ModalWindow modalWind2 = new ModalWindow(this.window);
                            modalWind2.ModalType = modalType;
                            modalWind2.deliTpcd = data.deliveryType;
                            modalWind2.OrdId = data.id;
                            bool? modal2 = modalWind2.ShowDialog();
                            DongleWindow.Instance().Visible();
                            if (modal2 == true)
                            {
                                // The current orderStatus is sent with the cancel request. On
                                // success the order is removed here and broadcast as status 7,
                                // together with the cancel type and reason, so other lists also
                                // drop it.
                                if (mainApi.PutOrdStaCnel(data.id, data.orderStatus, modalWind2.CancelReason, modalWind2.CancelTpcd, modalWind2.outproduct))
                                {

                                    OrdList.Remove(data);
                                    OnPropertyChanged("OrdList");

                                    Dictionary<string, object> Args = new Dictionary<string, object>();
                                    Args["orderId"] = data.id;
                                    Args["orderStatus"] = 7;
                                    Args["cancelType"] = modalWind2.CancelTpcd;
                                    Args["cancelReason"] = modalWind2.CancelReason;
                                    InnerEvent.Instance().TriggerOrdEvent(Args);
                                }
                            }
                            DongleWindow.Instance().InVisible();
                        });
                    }
                }
            };

            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();

        }

        /// <summary>
        /// Reprints an order without changing its status. A missing detail fetch is reported in a
        /// message box instead of printing.
        /// </summary>
        public void PrintOrderAction(Object obj)
        {
            OrdItem data = (OrdItem)obj;

            if (this.window == null)
            {
                return;
            }
            DongleWindow.Instance().Visible();

            BackgroundWorker backWorker = new BackgroundWorker();
            backWorker.DoWork += delegate (object sender, DoWorkEventArgs e)
            {
                // The DongleWindow is hidden as soon as the worker starts, before the detail
                // fetch; the completion handler hides it again.
                DongleWindow.Instance().InVisible();
                try
                {
                    OrdDetailData detailData = mainApi.getOrdDetail(data.id);
                    if (data.deliveryType == 1)
                    {
                        Task.Run(() =>
                        {
                            PrintAction.Instance().ReceiptPrintBtn_Click(detailData);
                        });
                    }

                    if (data.deliveryType == 2)
                    {
                        Task.Run(() =>
                        {
                            PrintAction.Instance().WrapPrintBtn_Click(detailData);
                        });
                    }
                }
                catch (Exception ex)
                {
                    DispatcherService.Invoke(() => MessageBox.Show("주문 정보를 불러오지 못해 출력하지 못했습니다: " + ex.Message));
                }
            };

            backWorker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e)
            {
                DongleWindow.Instance().InVisible();
            };
            backWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Detaches exactly the eight handlers the constructor attached. Without this call, a
        /// closed list would keep receiving and applying messages through the singletons.
        /// </summary>
        public void UnSubscribeEvent()
        {
            Mqtt.Instance().SetOrdStaSubscribe -= SetOrdStaAction;
            Mqtt.Instance().SetOrdSubscribe -= SetOrdAction;
            Mqtt.Instance().AddOrdSubscribe -= OrdListAddOrdAction;
            Mqtt.Instance().WrapAlarmSendSubscribe -= WrapCmplAlarmAction;
            Mqtt.Instance().SetRiderSubscribe -= SetRiderAction;
            InnerEvent.Instance().OrdEvent -= SetOrdStaAction;
            InnerEvent.Instance().SetRidrEvent -= SetRiderAction;
            InnerEvent.Instance().WrapSendEvent -= WrapCmplAlarmAction;
        }
    }
}
