/// <summary>
/// Saves and loads the user config as JSON in userconfig.save under Unity's persistent data path.
/// SaveConfig overwrites the file, and LoadConfig returns null when the file is missing or holds
/// invalid JSON, which ApplyConfig treats as defaults. Enable and Disable do nothing.
/// </summary>
public class UserConfigController : IController
{
    public override void Enable()
    {

    }

    public override void Disable()
    {

    }

    public void SaveConfig(UserConfig config)
    {
        string path = UnityEngine.Application.persistentDataPath + "/userconfig.save";
        System.IO.File.WriteAllText(path, Newtonsoft.Json.JsonConvert.SerializeObject(config));
    }

    public UserConfig LoadConfig()
    {
        string path = UnityEngine.Application.persistentDataPath + "/userconfig.save";
        if (System.IO.File.Exists(path))
        {
            try
            {
                UserConfig config = Newtonsoft.Json.JsonConvert.DeserializeObject<UserConfig>(System.IO.File.ReadAllText(path));
                return config;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
        return null;

    }
}
