/*
 * Builds the trading window from a toolbar, a commodity list and a status bar, and reports what
 * happens in it through events its owner subscribes to. Initdata fills the list from
 * TradeLibrary.GetCommodityList, and SetCommodityPrice later writes prices into the rows it
 * created, found by commodity ID. Toolbar buttons become lock, K-line, minute-line, reload and
 * logout events; messages go to the status bar, to PlayMessageEvent and to the handler given to
 * SetMessageEvent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using HttpTrade.Zenvovel.MEBS.Lib;
using TradeClientApp.Library;
using TradeInterface.Zenvovel.DataVO;

namespace TradeClientApp
{
    /// <summary>
    /// 交易主窗口：工具栏、商品行情列表和状态栏
    /// </summary>
    public class TMainForm : Form
    {
        public delegate void LogOut();
        public delegate void EventPlayMessage(string message);
        public delegate void LockTree(bool isLock);
        public delegate void ReLoadHanlder();
        public delegate void InitDataMainForm(string str, int val);

        public event LogOut LogOutEvent;
        public event EventPlayMessage PlayMessageEvent;
        public event LockTree LockTreeEvent;
        public event ReLoadHanlder ReLoad;
        public event InitDataMainForm InitData;
        public event EventHandler LockFormEvent;
        public event EventHandler<InterFace.CommodityInfoEventArgs> KLineEvent;
        public event EventHandler<InterFace.CommodityInfoEventArgs> MinLineEvent;

        /// <summary>
        /// Supplied by the constructor and used only by Initdata; a null library fails inside
        /// Initdata's try block and is reported as a message.
        /// </summary>
        private TradeLibrary myTradeLibrary = null;
        private string myIdentity = string.Empty;
        private EventHandler myMessageEvent = null;
        private ToolStrip myToolBar = new ToolStrip();
        private ListView myCommodityList = new ListView();
        private StatusStrip myStatusBar = new StatusStrip();
        private ToolStripStatusLabel myMessageLabel = new ToolStripStatusLabel();

        public TMainForm(TradeLibrary tradeLibrary, string identity)
        {
            myTradeLibrary = tradeLibrary;
            myIdentity = identity;
            Text = Global.SystamText;
            if (Global.SystamIcon != null)
            {
                Icon = Global.SystamIcon;
            }
            Size = new Size(Global.screenWidth, Global.screenHight);

            myToolBar.Items.Add("锁定", null, delegate { OnLockForm(); });
            // Each lambda reads the event field when its button is clicked, so handlers added
            // after construction are still called.
            myToolBar.Items.Add("K线", null, delegate { OnCommodityEvent(KLineEvent, "KLine"); });
            myToolBar.Items.Add("分时", null, delegate { OnCommodityEvent(MinLineEvent, "MinLine"); });
            myToolBar.Items.Add("刷新", null, delegate { if (ReLoad != null) ReLoad(); });
            myToolBar.Items.Add("退出", null, delegate { if (LogOutEvent != null) LogOutEvent(); });

            myCommodityList.Dock = DockStyle.Fill;
            myCommodityList.View = View.Details;
            myCommodityList.FullRowSelect = true;
            myCommodityList.MultiSelect = false;
            myCommodityList.Columns.Add("商品代码", 100);
            myCommodityList.Columns.Add("商品名称", 150);
            myCommodityList.Columns.Add("买价", 100);
            myCommodityList.Columns.Add("卖价", 100);

            myStatusBar.Items.Add(new ToolStripStatusLabel(string.Format("交易员：{0}  身份：{1}", Global.UserID, myIdentity)));
            myStatusBar.Items.Add(myMessageLabel);

            // Docking is laid out from the last added control back to the first, so the toolbar
            // and status bar take the top and bottom edges first and the list, added first, fills
            // only the space left between them.
            Controls.Add(myCommodityList);
            Controls.Add(myToolBar);
            Controls.Add(myStatusBar);
        }

        /// <summary>
        /// 通过交易库加载商品列表，期间锁定宿主的功能树并报告进度
        /// </summary>
        public void Initdata()
        {
            if (LockTreeEvent != null)
            {
                LockTreeEvent(true);
            }
            try
            {
                // Progress is reported only at 0 and 100; a nonzero RetCode still reaches 100,
                // while an exception skips it.
                OnInitData("正在加载商品...", 0);
                CommodityResponseVO responseVO = myTradeLibrary.GetCommodityList();
                if (responseVO.RetCode != 0)
                {
                    ShowMessage("加载商品失败！" + responseVO.RetMessage);
                }
                else
                {
                    // Old rows are cleared only after a successful reply, so a failed reload
                    // leaves the previous list in place.
                    myCommodityList.Items.Clear();
                    foreach (CommodityVO commodity in responseVO.CommodityList)
                    {
                        // The commodity ID is both the item's key, which SetCommodityPrice looks
                        // up, and its first column; the two empty sub-items reserve columns 2 and
                        // 3 for the buy and sell prices.
                        ListViewItem item = myCommodityList.Items.Add(commodity.CommodityID, commodity.CommodityID, -1);
                        item.SubItems.Add(commodity.CommodityName);
                        item.SubItems.Add(string.Empty);
                        item.SubItems.Add(string.Empty);
                    }
                }
                OnInitData("商品加载完成", 100);
            }
            catch (Exception ex)
            {
                ShowMessage("加载商品失败！" + ex.Message);
            }
            // Load errors are caught above, so the function tree is unlocked again after a failed
            // load as well as a successful one.
            if (LockTreeEvent != null)
            {
                LockTreeEvent(false);
            }
        }

        /// <summary>
        /// 在商品所在行显示买价和卖价，未知商品忽略
        /// </summary>
        public void SetCommodityPrice(string commodityId, string buyPrice, string sellPrice)
        {
            // The key indexer gives null when no row has this commodity ID; sub-item 0 is the ID
            // column itself, so 2 and 3 are the buy and sell columns.
            ListViewItem item = myCommodityList.Items[commodityId];
            if (item != null)
            {
                item.SubItems[2].Text = buyPrice;
                item.SubItems[3].Text = sellPrice;
            }
        }

        /// <summary>
        /// true：解锁窗口内容；false：锁定
        /// </summary>
        public void SetUnLock(bool unLock)
        {
            // Disables every top-level control, the toolbar included, so once locked the window
            // can only be unlocked by a caller invoking SetUnLock(true).
            foreach (Control control in Controls)
            {
                control.Enabled = unLock;
            }
        }

        public void SetMessageEvent(EventHandler messageEvent)
        {
            myMessageEvent = messageEvent;
        }

        public void CloseMainForm()
        {
            Close();
        }

        private void OnInitData(string text, int percent)
        {
            if (InitData != null)
            {
                InitData(text, percent);
            }
        }

        private void OnLockForm()
        {
            if (LockFormEvent != null)
            {
                LockFormEvent(this, EventArgs.Empty);
            }
            SetUnLock(false);
        }

        private void OnCommodityEvent(EventHandler<InterFace.CommodityInfoEventArgs> handler, string eventInfo)
        {
            // The selection check comes before the subscriber check, so without a selection the
            // prompt appears even if nobody handles the event.
            if (myCommodityList.SelectedItems.Count == 0)
            {
                ShowMessage("请先选择商品！");
                return;
            }
            InterFace.CommodityInfoEventArgs e = new InterFace.CommodityInfoEventArgs();
            e.EventInfo = eventInfo;
            // The selected item's text is the commodity ID, because Initdata puts the ID in the
            // first column.
            e.CommodityCode = myCommodityList.SelectedItems[0].Text;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// 在状态栏显示消息，并通知宿主
        /// </summary>
        private void ShowMessage(string text)
        {
            myMessageLabel.Text = text;
            if (PlayMessageEvent != null)
            {
                PlayMessageEvent(text);
            }
            if (myMessageEvent != null)
            {
                // The message text is passed as the sender argument, with empty event data.
                myMessageEvent(text, EventArgs.Empty);
            }
        }
    }
}
