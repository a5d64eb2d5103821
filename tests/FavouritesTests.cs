// Favourites, history, a dealer's customers and My AR (issue 7).
using Xunit;

public class FavouritesTests
{
    /// <summary>
    /// Cat opens the home page's first category; Left and Right then open the first and second
    /// products in its list.
    /// </summary>
    const string Cat = "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left";
    const string Left = "tap TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left";
    const string Right = "tap TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Variable/Right";
    /// <summary>
    /// Each ObjectCell row holds two items, Left and Variable/Right, as the history test shows with
    /// two products in one row.
    /// </summary>
    const string Cell = "TableViewContainer/TableView/Content/ObjectCell(Clone)/";
    const string Customer = "tap TableViewContainer/TableView/Content/CustomerCell(Clone)/Profile";
    /// <summary>
    /// Each sequence signs out from the Me tab, signs in and returns to Home; the visitor's
    /// favourites are stored under uid 1002, and the dealer account is the one used for customers
    /// and My AR.
    /// </summary>
    static readonly string[] Dealer = SignIn("13800138000"), Visitor = SignIn("demo@example.com");
    static string[] SignIn(string user) => new[] { "tap TabBar/Panel/Me", "tap MePage/Logout", "type AgentContent/InputField_Id " + user,
        "type AgentContent/InputField_paw abc123", "tap AgentContent/btn_login", "tap TabBar/Panel/Home" };
    /// <summary>
    /// Each string[] part is spliced in place and each single string is wrapped, so sign-in
    /// sequences and loose commands mix in one call; a part of any other type makes the cast throw.
    /// </summary>
    static string[] Steps(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();
    /// <summary>
    /// Reads favs[uid] from the server's store.json in stored order, joined by commas, or an empty
    /// string when the uid has no entry; adding product 1 to a stored ["4"] reads "4,1", so new
    /// favourites are appended.
    /// </summary>
    static string Favs(TestServer s, string uid) =>
        string.Join(",", System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(s.DataDir, "store.json"))).RootElement
            .GetProperty("favs").TryGetProperty(uid, out var f) ? f.EnumerateArray().Select(e => e.GetString()) : new string[0]);
    /// <summary>
    /// LastIndexOf limits assertions to output after the last command with that text; a mark that
    /// never appears gives -1, and Substring throws.
    /// </summary>
    static string After(string s, string mark) => s.Substring(s.LastIndexOf(mark));
    // Edit, check the first item, Done: on a list longer than the screen (four rows fit; the rest have no cell).
    static readonly string[] DeleteFirst = { "tap NavigationBar/Edit", "tap " + Cell + "Left", "tap NavigationBar/Edit", "show" };
    /// <summary>
    /// Builds n items with ids "1" to n and titles "Item 1" to "Item n", which are written straight
    /// into history or customer data to make lists longer than the screen.
    /// </summary>
    static List<ItemInfo> Items(int n) =>
        Enumerable.Range(1, n).Select(i => new ItemInfo { id = "" + i, title = "Item " + i, view_count = "0", image_urls = new List<string>() }).ToList();

    [Fact] // J21: add, the server and the favourites page show it, a second tap removes it
    public void FavouriteButtonAddsAndRemoves()
    {
        using var server = new TestServer();
        // The second run reuses this data directory and has no sign-in steps, so the visitor's
        // session must persist in it for the removal to land under 1002.
        string data = Temp.Dir("fav");
        string o = AppRun.Run(server, data, Steps(Visitor, Cat, Left, "tap CommonBottomBar/Panel/Favorite", "back", "back",
            "tap TabBar/Panel/Me", "tap MePage/Panel/FavoritesButton", "wait 1.5"));
        Assert.Contains("CommonBottomBar/Panel/Favorite/ImageChecked: image fav-on", o);
        Assert.Equal("4,1", Favs(server, "1002"));
        Assert.Contains(Cell + "Left: button \"Harbor three-seat sofa\"", After(o, "== page FavoritesPage"));
        // Tapping the lit button again removes the favourite; going back and reopening the product
        // shows that its state is reloaded, not left over from the tap.
        o = AppRun.Run(server, data, Cat, Left, "tap CommonBottomBar/Panel/Favorite", "back", Left);
        Assert.Contains("CommonBottomBar/Panel/Favorite/Image: image fav-off", After(o, "> tap CommonBottomBar"));
        Assert.Equal("4", Favs(server, "1002"));
        Assert.DoesNotContain("fav-on", After(o, "> " + Left));   // reopened after the removal
    }

    [Fact] // J21 as a guest: the favourite button leads to the sign-in page
    public void GuestFavouriteLeadsToSignIn()
    {
        using var server = new TestServer();
        // A fresh data directory and no sign-in steps make the user a guest.
        string o = AppRun.Run(server, Temp.Dir("fav"), Cat, Left, "tap CommonBottomBar/Panel/Favorite");
        Assert.Contains("== page AgentLoginPage", After(o, "> tap CommonBottomBar"));
    }

    [Fact] // J22: edit, check two, done removes both
    public void FavouritesPageRemovesCheckedItems()
    {
        using var server = new TestServer();
        string o = AppRun.Run(server, Temp.Dir("fav"), Steps(Visitor, Cat, Left, "tap CommonBottomBar/Panel/Favorite", "back", Right,
            "tap CommonBottomBar/Panel/Favorite", "back", "back", "tap TabBar/Panel/Me", "tap MePage/Panel/FavoritesButton", "wait 1.5",
            "tap NavigationBar/Edit", "tap " + Cell + "Left", "tap " + Cell + "Variable/Right", "tap NavigationBar/Edit", "show"));
        // Both added products are gone, and only the favourite already in the store remains.
        Assert.Equal("4", Favs(server, "1002"));
        o = After(o, "> show");
        Assert.Contains(Cell + "Left: button \"Slate dining table\"", o);
        Assert.DoesNotContain("Velvet corner sofa\"", o);
        Assert.DoesNotContain("Harbor three-seat sofa\"", o);
    }

    [Fact] // J22: ten favourites, more than the screen shows: Edit and Done remove the checked one
    public void FavouritesPageRemovesFromALongList()
    {
        string dir = Temp.Dir("server");
        // The default store is copied from the test output's data folder with user 1002's list
        // replaced by ids 1 to 10, and the server is started on that copy.
        File.WriteAllText(Path.Combine(dir, "store.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "store.json"))
            .Replace("\"1002\": [\"4\"]", "\"1002\": [\"1\", \"2\", \"3\", \"4\", \"5\", \"6\", \"7\", \"8\", \"9\", \"10\"]"));
        using var server = new TestServer(dir);
        string o = AppRun.Run(server, Temp.Dir("fav"), Steps(Visitor, "tap TabBar/Panel/Me", "tap MePage/Panel/FavoritesButton", "wait 1.5", DeleteFirst));
        // The first cell on screen holds id 10, the last one stored, so removing it leaves ids 1
        // to 9; the page lists the stored order reversed.
        Assert.Equal("1,2,3,4,5,6,7,8,9", Favs(server, "1002"));
        Assert.DoesNotContain("Dune bookshelf", After(o, "> show"));
    }

    [Fact] // J23: two models opened, newest first, delete one, kept after a restart
    public void HistoryListsOpenedModelsNewestFirst()
    {
        using var server = new TestServer();
        string data = Temp.Dir("fav");
        // Each product is opened in its own run on the same data, so the history must come from
        // the saved file, not from memory.
        AppRun.Run(server, data, Cat, Left, "tap CommonBottomBar/Play", "wait 2");
        AppRun.Run(server, data, "type HomePage/NavigationBar/SearchInput Alder",
            "tap HomePage/SearchPanel/TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left", "tap CommonBottomBar/Play", "wait 2");
        string o = AppRun.Run(server, data, "tap TabBar/Panel/Me", "tap MePage/Panel/HistoryButton", "wait 1", "tap NavigationBar/Edit",
            "tap " + Cell + "Left", "tap NavigationBar/Edit", "show");
        // The product opened later sits in the Left slot and the earlier one on the Right, which
        // is newest-first order.
        Assert.Contains(Cell + "Left: button \"Alder cabinet\"", o);
        Assert.Contains(Cell + "Variable/Right: button \"Harbor three-seat sofa\"", o);
        Assert.Contains(Cell + "Left: button \"Harbor three-seat sofa\"", After(o, "> show"));
        Assert.DoesNotContain("Alder cabinet", After(o, "> show"));
        // A fresh run reads the history from disk again, showing that the deletion was saved.
        o = AppRun.Run(server, data, "tap TabBar/Panel/Me", "tap MePage/Panel/HistoryButton", "wait 1");
        Assert.Contains(Cell + "Left: button \"Harbor three-seat sofa\"", o);
        Assert.DoesNotContain("Alder cabinet", o);
    }

    [Fact] // J23: ten models in the history, more than the screen shows: Edit and Done remove the checked one
    public void HistoryRemovesFromALongList()
    {
        using var server = new TestServer();
        string data = Temp.Dir("fav");
        // A run with no commands creates user.cfg, which is then edited in place.
        AppRun.Run(server, data);
        string cfg = Path.Combine(data, "gxg", "ui", "user.cfg");
        // This is set before loading so saved string arrays split on the same separator the app
        // uses; any other separator would read History/All wrongly.
        SharpConfig.Configuration.ArrayElementSeparator = '^';   // as the app's CoreConfig sets it
        SharpConfig.Configuration config = SharpConfig.Configuration.LoadFromBinaryFile(cfg);
        // The history is replaced with ten items as JSON strings; here stored order is screen
        // order, so the first cell is Item 1, and Item 2 moves up after the removal.
        config["History"]["All"].StringValueArray = Items(10).Select(i => LitJson.JsonMapper.ToJson(i)).ToArray();
        config.SaveToBinaryFile(cfg);
        string o = After(AppRun.Run(server, data, new[] { "tap TabBar/Panel/Me", "tap MePage/Panel/HistoryButton", "wait 1" }.Concat(DeleteFirst).ToArray()), "> show");
        Assert.Contains(Cell + "Left: button \"Item 2\"", o);
        Assert.DoesNotContain("\"Item 1\"", o);
    }

    [Fact] // J26: add (an empty name is refused), edit and delete a customer
    public void DealerManagesCustomers()
    {
        using var server = new TestServer();
        string data = Temp.Dir("fav");
        // The first Confirm has an empty name, and show captures the hint; the second customer is
        // added without a phone; the edit renames the first customer, and the final delete targets
        // the first cell again.
        string o = AppRun.Run(server, data, Steps(Dealer, "tap TabBar/Panel/Me", "tap MePage/Panel/MyListButton", "wait 1",
            "tap NavigationBar/Add", "tap AddPanel/Panel/Confirm", "show", "type AddPanel/Panel/NameInput Alice", "type AddPanel/Panel/PhoneInput 5550101",
            "tap AddPanel/Panel/Confirm", "tap NavigationBar/Add", "type AddPanel/Panel/NameInput Bob", "tap AddPanel/Panel/Confirm",
            Customer, "tap CustomerBar/EditCustomer", "type AddPanel/Panel/NameInput Alice Tan", "tap AddPanel/Panel/Confirm", "back",
            Customer, "tap CustomerBar/DelCustomer", "tap Panel/Confirm/YesButton"));
        Assert.Contains("AddPanel/Panel/Hint: \"A name is required.\"", After(o, "> show"));
        Assert.Contains("CustomerCell(Clone)/Profile: button \"Alice\"", o);
        Assert.Contains("CustomerCell(Clone)/Profile: button \"Alice Tan\"", o);
        // The customer left after the delete is the second one, so the renamed first customer was
        // the one removed.
        Assert.Contains("CustomerCell(Clone)/Profile: button \"Bob\"", After(o, "> tap Panel/Confirm/YesButton"));
        // The customer list is saved as JSON under the app's data directory, and the check on the
        // first name also covers its renamed form.
        string json = File.ReadAllText(Path.Combine(data, "torvatix", "costomer", "customer.json"));
        Assert.Contains("\"m_Name\":\"Bob\"", json);
        Assert.DoesNotContain("Alice", json);
    }

    [Fact] // J26: the sex dropdown offers man and woman; a woman customer is saved as one and shows the woman icon
    public void DealerAddsAWomanCustomer()
    {
        using var server = new TestServer();
        string data = Temp.Dir("fav");
        string o = AppRun.Run(server, data, Steps(Dealer, "tap TabBar/Panel/Me", "tap MePage/Panel/MyListButton", "wait 1",
            "tap NavigationBar/Add", "type AddPanel/Panel/NameInput Carol", "type AddPanel/Panel/SexDropdown 1", "tap AddPanel/Panel/Confirm"));
        // Dropdown value 1 shows as Woman and is saved as m_Sex 1.
        Assert.Contains("AddPanel/Panel/SexDropdown: dropdown 1 \"Woman\"", o);
        Assert.Contains("CustomerCell(Clone)/Profile/ThumbIcon: image woman", o);
        Assert.Contains("\"m_Name\":\"Carol\",\"m_Sex\":1", File.ReadAllText(Path.Combine(data, "torvatix", "costomer", "customer.json")));
    }

    [Fact] // J27: a product's contact button attaches it to a customer; the customer's list shows it and removes it
    public void DealerAttachesAProductToACustomer()
    {
        using var server = new TestServer();
        // Tapping a customer after Contact attaches the product and returns to the product page;
        // the customer's list is then opened from the Me tab, and its first item is checked and
        // removed.
        string o = AppRun.Run(server, Temp.Dir("fav"), Steps(Dealer, "tap TabBar/Panel/Me", "tap MePage/Panel/MyListButton", "wait 1",
            "tap NavigationBar/Add", "type AddPanel/Panel/NameInput Alice", "tap AddPanel/Panel/Confirm", "back", "tap TabBar/Panel/Home",
            Cat, Left, "tap BottomBar/Panel/Contact", "wait 1", Customer, "back", "back", "tap TabBar/Panel/Me", "tap MePage/Panel/MyListButton",
            "wait 1", Customer, "wait 0.5", "tap NavigationBar/Edit", "tap " + Cell + "Left", "tap NavigationBar/Edit"));
        Assert.Contains("== page ProductDetailPage", o.Substring(o.IndexOf("> " + Customer)));
        string items = o.Substring(o.IndexOf("== page MyFavoritesListPage"));
        Assert.Contains(Cell + "Left: button \"Harbor three-seat sofa\"", items);
        Assert.Contains(Cell + "Left: (gone)", After(o, "> tap NavigationBar/Edit"));
    }

    [Fact] // J27: a customer with ten items, more than the screen shows: Edit and Done remove the checked one
    public void CustomerItemsRemoveFromALongList()
    {
        using var server = new TestServer();
        string data = Temp.Dir("fav"), file = Path.Combine(data, "torvatix", "costomer", "customer.json");
        // The customer file is written before the app starts, with one customer owning ten items,
        // so that customer's list runs past the screen.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, LitJson.JsonMapper.ToJson(new List<CustomerItems> {
            new CustomerItems { customer = new CustomerInfo("2024-01-01 10:00:00.000", "Alice", 0, "", ""), items = Items(10) } }));
        string o = AppRun.Run(server, data, Steps(Dealer, "tap TabBar/Panel/Me", "tap MePage/Panel/MyListButton", "wait 1", Customer, "wait 0.5", DeleteFirst));
        Assert.Contains(Cell + "Left: button \"Item 2\"", After(o, "> show"));
        // The first cell held item id 1, so its absence from the file shows the removal was saved,
        // not only hidden.
        Assert.DoesNotContain("\"id\":\"1\"", File.ReadAllText(file));
    }

    [Fact] // J44: the Me tab's My AR button lists the dealer's own AR items (/app/api/mylist)
    public void MyARListsTheAccountsItems()
    {
        using var server = new TestServer();
        string o = AppRun.Run(server, Temp.Dir("fav"), Steps(Dealer, "tap TabBar/Panel/Me", "tap MePage/Panel/MyARButton", "wait 1.5"));
        Assert.Contains("== page MyARPage", o);
        Assert.Contains(Cell + "Left: button \"Harbor three-seat sofa\"", o);
        // No CustomerManager output appears, which keeps the My AR page apart from the customer
        // list.
        Assert.DoesNotContain("CustomerManager", o);
    }
}
