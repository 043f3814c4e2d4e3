using UnityEngine;
using PriveLio;
using PriveLio.Promotion;

/// <summary>
/// The first component to run. It loads the platform settings, the catalogue and the wallet,
/// creates the ad manager, sets up Scene on its own object and opens the menu. Its object lives
/// across scenes.
/// </summary>
public class Boot : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Context.BMPlatform = PlatformContext.Load();
        Context.UncleBill = UncleBillContext.Load();

        var wallet = new WalletInstance(Context.UncleBill);
        wallet.Load();
        Wallet.current = wallet;

        Context.BADControl = new AdControl();
        Context.BADManager = gameObject.AddComponent<AdManager>();

        Scene.Setup(this);
    }

    void Start()
    {
        Scene.ChangeTo("IntroScene");
    }
}
