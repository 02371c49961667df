// Stand-in for the display names of configurable types, as shown in management prompts.
namespace Il2CppScheduleOne.Management
{
    public static partial class ConfigurableType
    {
        public static string GetTypeName(EConfigurableType type) => type switch
        {
            EConfigurableType.Pot => "Pot",
            EConfigurableType.PackagingStation => "Packaging Station",
            EConfigurableType.Botanist => "Botanist",
            EConfigurableType.Packager => "Handler",
            EConfigurableType.Chemist => "Chemist",
            EConfigurableType.Cleaner => "Cleaner",
            _ => type.ToString()
        };
    }
}
