using QFramework;

/// <summary>
/// Holds the GlobalConfig asset that the systems and controllers read.
/// </summary>
public class ConfigModel : AbstractModel
{
    public GlobalConfig config;

    protected override void OnInit()
    {
        config = Loader.Load<GlobalConfig>("Config/GlobalConfig");
    }
}
