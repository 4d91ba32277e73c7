namespace MenuOnlineFendanix.services
{
    /// <summary>
    /// The stores configured in appsettings.json, each with the database it uses.
    /// </summary>
    public class StoreSettingOptions
    {
        public List<Store> Stores { get; set; }

        public class Store
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string ConnectionString { get; set; }
        }
    }
}
