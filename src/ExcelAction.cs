/*
 * Moves shipment data between the user's disk and the program through Windows Forms file and
 * folder dialogs. ReadExcel parses a picked spreadsheet or CSV into shipment items, turning
 * courier names into numeric codes with CourierNameToType. DownLoadExcel saves a given stream into
 * a chosen folder through CopyTo. Both report failure through a message box or the log and return
 * an empty or false result rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

using ExcelDataReader;
using System.IO;
using System.Runtime.InteropServices;
using milaZa.modal;

namespace milaZa
{
    public class ExcelAction
    {
        /// <summary>
        /// 택배송장번호 이용할 수 있게 하는 기능
        /// </summary>
        public List<ShipmentListItem> ReadExcel()
        {
            // Any exception inside, such as a missing cell, a non-numeric shipment number or an
            // unknown courier, discards every row read so far. The user sees one message and gets
            // an empty list.
            try
            {
                List<ShipmentListItem> InvoiceList = new List<ShipmentListItem>();

                System.Windows.Forms.OpenFileDialog fileOpen = new System.Windows.Forms.OpenFileDialog();
                fileOpen.Filter = "Excel (*.xlsx, *.csv) | *.xlsx; *.csv; | All files (*.*) | *.*";
                System.Windows.Forms.DialogResult result = fileOpen.ShowDialog();

                // Cancelling the dialog returns the empty list silently, without the format
                // warning.
                if (result.ToString() != "OK")
                    return InvoiceList;

                using (var stream = File.Open(fileOpen.FileName, FileMode.Open, FileAccess.Read))
                {
                    // Auto-detect format, supports:
                    //  - Binary Excel files (2.0-2007)
                    //  - OpenXml Excel files (2007+)
                    // CSV 는 형식을 알아낼 서명이 없으므로 확장자로 CSV 리더를 쓴다
                    using (var reader = Path.GetExtension(fileOpen.FileName).ToLower() == ".csv" ? ExcelReaderFactory.CreateCsvReader(stream) : ExcelReaderFactory.CreateReader(stream))
                    {
                        // Only the first sheet is read. AsDataSet keeps the header row as ordinary
                        // data, so the loop below starts at row 1.
                        DataTable dt = reader.AsDataSet().Tables[0];

                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];

                            // Columns are fixed by position: index 1 is the id, 3 the shipment
                            // number, 13 the courier name and 14 the tracking number. A row with
                            // fewer columns throws and fails the whole import.
                            var invoice = new ShipmentListItem
                            {
                                id = dr[1].ToString(),
                                shipmentId = Convert.ToInt32(dr[3].ToString()),
                                courierType = CourierNameToType(dr[13].ToString()),
                                transportDocumentNumber = dr[14].ToString(),
                            };
                            // Code 0 means the courier name matched no known one, so it is turned
                            // into the same failure as a malformed file.
                            if (invoice.courierType == 0)
                                throw new Exception();
                            InvoiceList.Add(invoice);
                        }
                    }
                }
                return InvoiceList;
            }
            catch (Exception)
            {
                MessageBox.Show("데이터 양식을 다시 확인해주세요");
                return new List<ShipmentListItem>();
            }
        }

        private void CopyTo(Stream source, Stream destination)
        {
            // Copies in 8192-byte chunks until Read returns 0, writing only the bytes actually
            // read so a short final chunk is not padded.
            byte[] buffer = new byte[8192];
            int bytesRead;
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                destination.Write(buffer, 0, bytesRead);
        }

        /// <summary>
        /// 엑셀 다운로드
        /// </summary>
        public bool DownLoadExcel(Stream inputStream, string shopName)
        {
            // Only the Stream.Null instance counts as an API failure. An empty but different
            // stream still goes on to produce an empty file.
            if (inputStream == Stream.Null)
            {
                MessageBox.Show("API 오류입니다");
                return false;
            }
            try
            {
                System.Windows.Forms.FolderBrowserDialog dialogFolder = new System.Windows.Forms.FolderBrowserDialog();

                dialogFolder.ShowDialog();

                // An empty SelectedPath, as when the dialog is closed without picking a folder,
                // ends without writing anything.
                if (dialogFolder.SelectedPath == "")
                    return false;

                // FileMode.Create overwrites an earlier download for the same shop name in that
                // folder.
                using (FileStream downLoadFile = new FileStream(dialogFolder.SelectedPath + "/배송데이터(" + shopName + ").xlsx", FileMode.Create))
                {
                    CopyTo(inputStream, downLoadFile);
                }
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Instance().Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Normalizes by removing spaces and lowercasing, so "CJ 대한통운" becomes "cj대한통운" and maps to
        /// 1. Codes jump from 9 to 17 and 18 for ems and dhl, and any unmatched name yields 0.
        /// </summary>
        private int CourierNameToType(string name)
        {
            //택배사 이름에서 공백지우고 소문자로 바꾸고 비교하기
            switch (name.Replace(" ", "").ToLower())
            {
                case "cj대한통운": return 1;
                case "우체국택배": return 2;
                case "한진택배": return 3;
                case "롯데택배": return 4;
                case "로젠택배": return 5;
                case "cvsnet편의점택배(gs25)": return 6;
                case "cu편의점택배": return 7;
                case "경동택배": return 8;
                case "대신택배": return 9;
                case "ems": return 17;
                case "dhl": return 18;
                default: return 0;
            }
        }

        #region COM 객체 완전 해제 (레퍼런스 완전해제)
        private void ReleaseExcelObject(object obj)
        {
            try
            {
                while (Marshal.FinalReleaseComObject(obj) > 0) { }
                obj = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (System.Exception e)
            {
                obj = null;
                MessageBox.Show("Unable to release the Object " + e.ToString());
            }
        }
        #endregion
    }
}
