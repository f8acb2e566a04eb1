/*
 * Coin summary panel, shown while any menu whose key starts with "shop" is current: total coins
 * collected, minus coins spent, and what remains. It fades in at 4 alpha per second once the menu
 * transition has 0.25 s or less left, and fades out the same way. While visible it eases the spent
 * and remaining figures toward the save data. LateUpdate pins the panel above the camera's parent.
 */
using TorvaLix;
using TMPro;
using UnityEngine;

public class ShopCoinCounts : MonoBehaviour
{
	private CanvasGroup _canvas;

	private const string kFormat = "<voffset=4m><sprite name=\"coin_0\"></voffset> {0}\n- <voffset=4m><sprite name=\"coin_0\"></voffset> {1}\n\n<voffset=4m><sprite name=\"coin_0\"></voffset> {2}";

    [SerializeField]
    private TextMeshProUGUI _text;

    private float _spentDisplay;

    private float _remainingDisplay;

    private PixelPerfectCamera _camera;

    protected virtual void Awake()
    {
        _canvas = this.GetRequiredComponent<CanvasGroup>();
    }

    protected virtual void Start()
    {
        _camera = Camera.main.GetComponent<PixelPerfectCamera>();
        _spentDisplay = SaveData.Current.CoinSpentCount();
        _remainingDisplay = SaveData.Current.RemainingCoinCount();
        // The displays start at the saved values so that opening the shop does not count up from
        // zero.
        _canvas.alpha = 0f;
    }

    protected virtual void Update()
    {
        _canvas.interactable = MenuController.CurrentKey.StartsWith("shop");
        if (MenuController.CurrentKey.StartsWith("shop"))
        {
            if (MenuSceneController.TransitionTimeLeft <= 0.25f)
            {
                _canvas.alpha = Mathf.Clamp01(_canvas.alpha + 4f * Time.unscaledDeltaTime);
            }
        }
        else
        {
            _canvas.alpha = Mathf.Clamp01(_canvas.alpha - 4f * Time.unscaledDeltaTime);
        }

        if (_canvas.alpha > 0f)
        {
            int coins = SaveData.Current.CoinCount();
            int spent = SaveData.Current.CoinSpentCount();
            int remaining = SaveData.Current.RemainingCoinCount();
            // MoveTowards advances at 100 per second of scaled time, so a drop of 250 takes 2.5 s
            // to show.
            _spentDisplay = Mathf.MoveTowards(_spentDisplay, spent, Time.deltaTime * 100f);
            _remainingDisplay = Mathf.MoveTowards(_remainingDisplay, remaining, Time.deltaTime * 100f);
            _text.text = string.Format(kFormat, TorvaLix.Utils.PadRichTextNumber(coins.ToString(), 4, false), TorvaLix.Utils.PadRichTextNumber(Mathf.RoundToInt(_spentDisplay).ToString(), 4, false), TorvaLix.Utils.PadRichTextNumber(Mathf.RoundToInt(_remainingDisplay).ToString(), 4, false));
        }
    }

    protected virtual void LateUpdate()
    {
        float ratioScale = _camera.ratioScale;
        // The 105-unit offset is scaled by the camera's ratioScale, and rounding keeps the panel
        // on whole positions.
        Vector3 position = _camera.transform.parent.position + Vector3.up * 105f * ratioScale;
        position.x = Mathf.Round(position.x);
        position.y = Mathf.Round(position.y);
        GetComponent<RectTransform>().position = position;
    }
}
