/*
 * Holds two lists of DocumentRecord, all products and the selected ones, plus a list of
 * LoginResult items, and hands records out one at a time through two events. Raise methods pick
 * the record at a counter modulo the list length, and most then advance the counter, so repeated
 * raises cycle through the list. A linked CountdownTimer started by ScheduleRefresh raises
 * ProductUpdated when it elapses. The Fetch methods read the Version field on a pool thread.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

public class ProductCatalog {
    /// <summary>
    /// Not set by the constructor, so it stays null until Items, SetItems or SetItemSnapshot
    /// assigns it; every item getter returns this same reference.
    /// </summary>
    private List<LoginResult> items;
    public List<LoginResult> Items {
        get {
            return items;
        }

        set {
            items = value;
        }
    }

    #region DocumentRecord events
    public event EventHandler<ValueEventArgs<DocumentRecord>> SelectionChanged;
    public event EventHandler<ValueEventArgs<DocumentRecord>> ProductUpdated;
    /// <summary>
    /// Sends products[productIndex % count], then advances the counter: with three products and
    /// productIndex 4 it sends index 1 and leaves 5. With no handler attached nothing is sent and
    /// the counter stays put; an empty list makes the modulus throw DivideByZeroException.
    /// </summary>
    private void OnProductTick (object sender, EventArgs e) {
        if (ProductUpdated != null) {
            ProductUpdated(this, new ValueEventArgs<DocumentRecord>(GetProducts()[productIndex % GetProducts().Count]));
            this.productIndex++;
        }
    }

    private void OnProductViewTick (object sender, EventArgs e) {
        if (ProductUpdated != null) {
            ProductUpdated(this, new ValueEventArgs<DocumentRecord>(GetProductsView()[productIndex % GetProductsView().Count]));
            this.productIndex++;
        }
    }

    /// <summary>
    /// Runs on the refresh timer's Elapsed event, wired in the constructor, and reads the list
    /// through the Products property.
    /// </summary>
    private void OnTimerElapsed (object sender, EventArgs e) {
        if (ProductUpdated != null) {
            ProductUpdated(this, new ValueEventArgs<DocumentRecord>(Products[productIndex % Products.Count]));
            this.productIndex++;
        }
    }

    /// <summary>
    /// The record sent depends only on selectionIndex and the current SelectedProducts: with two
    /// selected records and selectionIndex 5 it sends index 1, and the index becomes 6.
    /// </summary>
    public void RaiseSelectionChanged (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.SelectedProducts.Count]));
            this.selectionIndex++;
        }
    }

    /// <summary>
    /// GetSelectedProductsView returns the same selectedProducts list, so the count and the indexed
    /// list match and the result equals RaiseSelectionChanged.
    /// </summary>
    public void RaiseSelectionChangedWithCount (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.GetSelectedProductsView().Count]));
            this.selectionIndex++;
        }
    }
    #endregion

    private List<DocumentRecord> products;
    private List<DocumentRecord> selectedProducts;
    public List<DocumentRecord> Products {
        get {
            return products;
        }

        set {
            products = value;
        }
    }
    public List<DocumentRecord> SelectedProducts {
        get {
            return selectedProducts;
        }

        set {
            selectedProducts = value;
        }
    }

    /// <summary>
    /// Placed in both lists by the constructor, so each list starts with one entry and the modulus
    /// has a nonzero count.
    /// </summary>
    public DocumentRecord DefaultProduct;
    public List<string> ProductNames;

    public string Version;
    /// <summary>
    /// ScheduleRefresh starts this timer, and its Elapsed event feeds OnTimerElapsed.
    /// </summary>
    private CountdownTimer refreshTimer;

    /// <summary>
    /// Shared by all three ProductUpdated handlers and never reset, including when the products
    /// list is replaced.
    /// </summary>
    private int productIndex;
    private int selectionIndex;

    public ProductCatalog () {
        DefaultProduct = new DocumentRecord(LoginResult.Pending) { Id = Guid.Empty };
        this.ProductNames = new List<string> { "Dungeon Builder", "Dungeon Builder Beta" };
        Version = "1.0";

        this.refreshTimer = CountdownTimer.CreateLinked();
        Products = new List<DocumentRecord> { DefaultProduct };
        SelectedProducts = new List<DocumentRecord> { DefaultProduct };
        this.refreshTimer.Elapsed += OnTimerElapsed;
    }


    #region Network related code

    #region Task-based Asynchronous Pattern (.NET 4.5+)
    /// <summary>
    /// Only starts the timer for five seconds; the next product is sent from OnTimerElapsed when it
    /// elapses, not from this call.
    /// </summary>
    public void ScheduleRefresh (string name, string value) {
        refreshTimer.StartIn(TimeSpan.FromSeconds(5));
    }

    /// <summary>
    /// Reads Version on a thread-pool thread, so the value returned is whatever the public field
    /// holds when that thread runs, not at the moment of the call.
    /// </summary>
    public async Task<string> FetchVersionAsync () {
        string version = await Task.Run(() => VersionForFetch());
        return version;
    }

    public async Task<string> FetchVersionOnPool () {
        string version = await Task.Run(() => VersionForPool());
        return version;
    }

    public async Task<string> FetchVersionFromTask () {
        string version = await Task.Run(() => VersionForTask());
        return version;
    }

    public async Task<string> FetchVersionQueued () {
        string version = await Task.Run(() => VersionForQueue());
        return version;
    }

    public async Task<string> FetchVersionThreaded () {
        string version = await Task.Run(() => VersionForTask());
        return version;
    }

    public async Task<string> FetchVersionWrapped () {
        string version = await Task.Run(() => VersionForPool());
        return version;
    }

    public async Task<string> FetchVersionViaHelper () {
        string version = await Task.Run(() => VersionForFetch());
        return version;
    }
    #endregion

    /// <summary>
    /// All four VersionFor helpers and the three public readers below return the Version field,
    /// which the constructor sets to 1.0.
    /// </summary>
    private string VersionForFetch () {
        return this.Version;
    }

    private string VersionForPool () {
        return this.Version;
    }

    private string VersionForQueue () {
        return this.Version;
    }

    private string VersionForTask () {
        return this.Version;
    }

    public string GetVersion () {
        return this.Version;
    }

    public string ReadVersion () {
        return this.Version;
    }

    public string ReadVersionText () {
        return this.Version;
    }
    #endregion

    /// <summary>
    /// Standard delegate removal: removing a handler that was never added does nothing, and a
    /// handler added twice needs two removals.
    /// </summary>
    public void RemoveSelectionListener (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged -= handler;
    }

    public void UnsubscribeSelection (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged -= handler;
    }

    public void AttachSelectionHandler (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged += handler;
    }

    public void PostLogoutLine (Guid id) {
    }

    /// <summary>
    /// Stores the caller's list reference, so the caller's later changes show up in the next
    /// selection raise; an empty list makes those raises throw.
    /// </summary>
    public void SetSelectedProductList (List<DocumentRecord> list) {
        SelectedProducts = list;
    }

    public void HandleItemRequest (Guid id) {
    }

    public List<LoginResult> GetItems () {
        return items;
    }

    public void SetItems (List<LoginResult> list) {
        items = list;
    }

    /// <summary>
    /// Replaces the products list without resetting productIndex: with productIndex 7 and a new
    /// three-item list, the next tick sends index 1.
    /// </summary>
    public void SetProductsView (List<DocumentRecord> list) {
        products = list;
    }

    public void DetachSelectionHandler (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged -= handler;
    }

    public void RegisterProductUpdated (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        ProductUpdated += handler;
    }

    public void SetItemSnapshot (List<LoginResult> list) {
        items = list;
    }

    public void DetachSelectionListener (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged -= handler;
    }

    public void AttachProductUpdated (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        ProductUpdated += handler;
    }

    public void SetProducts (List<DocumentRecord> list) {
        products = list;
    }

    public void AttachSelectionListener (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged += handler;
    }

    public void SubscribeSelection (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged += handler;
    }

    public void AttachSelectionCallback (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        SelectionChanged += handler;
    }

    public List<LoginResult> GetItemSnapshot () {
        return items;
    }

    public void SetSelectedProductsView(List<DocumentRecord> list) {
        selectedProducts = list;
    }

    public void SendTokenUpdate (Guid id) {
    }

    public void SetProductsRaw (List<DocumentRecord> list) {
        products = list;
    }

    public void HandleItemRelease (Guid id) {
    }

    public List<DocumentRecord> GetSelectedProductList () {
        return selectedProducts;
    }

    public void HandleItemReset (Guid id) {
    }

    public List<LoginResult> GetItemsView () {
        return items;
    }

    public List<LoginResult> GetItemsRaw () {
        return items;
    }

    public void RaiseSelectionChangedFromSelection (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.GetSelectedProductList().Count]));
            this.selectionIndex++;
        }
    }

    public List<DocumentRecord> GetSelectedProductsView () {
        return selectedProducts;
    }

    /// <summary>
    /// Static and backed by GlobalFlags.IsReady, so every catalog instance sees the same value;
    /// only code in this assembly can set it.
    /// </summary>
    public static bool AppFlag {
        get {
            return GlobalFlags.IsReady;
        }

        internal set {
            GlobalFlags.IsReady = value;
        }
    }

    public static bool IsAppFlagSet () {
        return GlobalFlags.IsReady;
    }

    public static bool IsAppFlagEnabled () {
        return GlobalFlags.IsReady;
    }

    public static bool IsAppFlagOn () {
        return GlobalFlags.IsReady;
    }

    internal static void SetAppFlag (bool value) {
        GlobalFlags.IsReady = value;
    }

    /// <summary>
    /// GetProductsView, GetProducts and GetProductsRaw return the list reference itself, so callers
    /// can change the list the ticks read from.
    /// </summary>
    public List<DocumentRecord> GetProductsView () {
        return products;
    }

    public List<DocumentRecord> GetProducts () {
        return products;
    }

    public List<DocumentRecord> GetProductsRaw () {
        return products;
    }

    public void SubscribeProductUpdated (EventHandler<ValueEventArgs<DocumentRecord>> handler) {
        ProductUpdated += handler;
    }

    /// <summary>
    /// Indexes SelectedProducts with selectionIndex modulo the count, as RaiseSelectionChanged
    /// does; an empty selection makes the modulus throw DivideByZeroException.
    /// </summary>
    public void RaiseSelectionChangedFromSelected (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.GetSelectedProductList().Count]));
            this.selectionIndex += 0;
        }
    }

    public void RaiseSelectionChangedFromAll (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.SelectedProducts.Count]));
            this.selectionIndex += 0;
        }
    }

    public void RaiseSelectionChangedFromCatalog (Guid productId, string name, string value) {
        if (SelectionChanged != null) {
            SelectionChanged(this, new ValueEventArgs<DocumentRecord>(this.SelectedProducts[this.selectionIndex % this.SelectedProducts.Count]));
            this.selectionIndex += 0;
        }
    }
}
