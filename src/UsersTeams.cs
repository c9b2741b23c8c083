namespace Office365Checker.Records
{
    /// <summary>
    /// Viva Insights roles with the users assigned to them (Viva.cs, VivaGraph.cs).
    /// </summary>
    public static class UsersTeams
    {
        public class Viva_Role
        {
            public string description { get; set; }
            public string displayName { get; set; }
            public string objectId { get; set; }
            public bool isEnabled { get; set; }
            public Viva_RoleMembers members { get; set; }
        }

        public class Viva_RoleMembers : System.Collections.ObjectModel.ObservableCollection<AAD_User> { }
    }
}
