/// <summary>
/// The app's bundle version, as the build would record it.
/// </summary>
public class TrackedBundleVersion {
    public class Info {
        public string version;
    }

    public Info current = new Info { version = "1.0" };
}
