/*
 * View model for a modal that picks a delivery time in minutes. It starts from the same per-shop
 * value stored under HKCU\milaZa\DeliSetting. Both registry keys are closed in the constructor, so
 * later commands change only the in-memory value. SetTime passes the value to
 * ModalWindow.DuringTime, SetCnel marks the window as cancelled, and CloseWindow simply closes it.
 * The caller must set window before any command runs.
 */
using milaZa.modal;

using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace milaZa.viewModel
{
    class DeliverTimeModalViewModel : BaseViewModel
    {
        public ICommand MinusDuringTime { get; set; }
        public ICommand PlusDuringTime { get; set; }
        public ICommand CloseWindow { get; set; }
        public ICommand SetTime { get; set; }
        public ICommand SetCnel { get; set; }

        public RegistryKey reg = Registry.CurrentUser.OpenSubKey("milaZa", true);

        public RegistryKey DeliSetting;

        public int DuringTime { get; set; } = 30;
        public Window window { get; set; }
        public DeliverTimeModalViewModel(int shopId)
        {
            PlusDuringTime = new Command(PlusDuringTimeAction, CanExcuted);
            MinusDuringTime = new Command(MinusDuringTimeAction, CanExcuted);
            CloseWindow = new Command(CloseWindowAction, CanExcuted);
            SetTime = new Command(SetTimeAction, CanExcuted);
            SetCnel = new Command(SetCnelAction, CanExcuted);

            if (reg == null)
            {
                reg = Registry.CurrentUser.CreateSubKey("milaZa");
            }

            DeliSetting = reg.OpenSubKey("DeliSetting", true);
            if (DeliSetting == null)
            {
                DeliSetting = reg.CreateSubKey("DeliSetting");
                // A newly created key gets the default of 30 for this shop.
                DeliSetting.SetValue(shopId.ToString(), DuringTime);
            }
            // When the shop has no entry, GetValue returns the current 30 as its fallback, so an
            // unknown shop reads as 30 without anything being written.
            DuringTime = Convert.ToInt32(DeliSetting.GetValue(shopId.ToString(), DuringTime));
            DeliSetting.Close();
            reg.Close();
            OnPropertyChanged("DuringTime");

        }


        private void CloseWindowAction(object obj)
        {
            window.DialogResult = false;
            window.Close();
        }

        /// <summary>
        /// Differs from CloseWindow only by setting IsCancel. Both give DialogResult false, so this
        /// flag is how the caller tells an explicit cancel apart from a plain close.
        /// </summary>
        private void SetCnelAction(object obj)
        {
            window.DialogResult = false;
            (window as ModalWindow).IsCancel = true;
            window.Close();
        }

        private void SetTimeAction(object obj)
        {
            (window as ModalWindow).DuringTime = DuringTime;
            window.DialogResult = true;
            window.Close();
        }

        private void MinusDuringTimeAction(object obj)
        {
            // The floor is 5: at 10 it drops to 5, and at 5 this guard returns.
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
