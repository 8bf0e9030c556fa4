/*
 * View model for a modal that picks a delivery time in minutes for one shop. The value is kept in
 * HKCU\milaZa\DeliSetting under a value named after the shop ID. The constructor loads that value
 * or writes the default of 30. The plus and minus commands change it in steps of 5, and SetTime
 * passes it to the owning ModalWindow and saves it. The caller must assign window before any
 * command runs, and DeliSetting stays open until a close or set command.
 */
using milaZa.modal;

using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace milaZa.viewModel
{
    public class DeliTimeModalViewModel : BaseViewModel
    {
        public ICommand MinusDuringTime { get; set; }
        public ICommand PlusDuringTime { get; set; }
        public ICommand CloseWindow { get; set; }
        public ICommand SetTime { get; set; }

        /// <summary>
        /// Opened writable when the object is built, created if missing, and closed at the end of
        /// the constructor. The DeliSetting subkey stays open for the later writes.
        /// </summary>
        public RegistryKey reg = Registry.CurrentUser.OpenSubKey("milaZa", true);

        public RegistryKey DeliSetting;

        public int ShopId { get; set; }
        public int DuringTime { get; set; } = 30;
        public Window window { get; set; }
        public DeliTimeModalViewModel(int shopId)
        {
            PlusDuringTime = new Command(PlusDuringTimeAction, CanExcuted);
            MinusDuringTime = new Command(MinusDuringTimeAction, CanExcuted);
            CloseWindow = new Command(CloseWindowAction, CanExcuted);
            SetTime = new Command(SetTimeAction, CanExcuted);

            ShopId = shopId;
            if (reg == null)
            {
                reg = Registry.CurrentUser.CreateSubKey("milaZa");
            }
            DeliSetting = reg.OpenSubKey("DeliSetting", true);
            if (DeliSetting == null)
            {
                DeliSetting = reg.CreateSubKey("DeliSetting");
                // A new key gets the default of 30 for this shop at once, so the value already
                // exists the next time the modal opens.
                DeliSetting.SetValue(shopId.ToString(), DuringTime);
            }
            else
            {
                var DataValue = DeliSetting.GetValue(shopId.ToString());
                if (DataValue != null)
                {
                    DuringTime = Convert.ToInt32(DataValue);
                }
                else
                {
                    // A shop with no entry yet gets 30, which is also saved straight away.
                    DuringTime = 30;
                    DeliSetting.SetValue(shopId.ToString(), DuringTime);
                }
            }
            reg.Close();
            OnPropertyChanged("DuringTime");
        }


        private void CloseWindowAction(object obj)
        {
            window.DialogResult = false;
            window.Close();
            DeliSetting.Close();
        }

        private void SetTimeAction(object obj)
        {
            (window as ModalWindow).DeliArriveTime = DuringTime;
            window.DialogResult = true;
            window.Close();
            if (DeliSetting != null)
            {
                DeliSetting.SetValue(this.ShopId.ToString(), DuringTime);
                DeliSetting.Close();
            }
        }

        private void MinusDuringTimeAction(object obj)
        {
            // Starting from 30 in steps of 5, the value stops at 5: at 10 it drops to 5, and at 5
            // this guard returns.
            if (DuringTime < 10)
                return;
            DuringTime -= 5;
            OnPropertyChanged("DuringTime");
        }

        private void PlusDuringTimeAction(object obj)
        {
            // The ceiling is 120: at 115 it rises to 120, and at 120 this guard returns.
            if (DuringTime > 115)
                return;
            DuringTime += 5;
            OnPropertyChanged("DuringTime");
        }

    }
}
