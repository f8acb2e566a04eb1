/*
 * Fills a details panel for whichever entry is selected in the custom level browser. ShowFor picks
 * a handler by the entry's runtime type, and each handler first calls ShowCanvas so that exactly
 * one of four canvas groups is visible and usable, then fills that canvas's texts. A level row
 * that carries an Error goes to the error canvas instead of the level canvas. An entry type that
 * matches no case changes nothing, so the panel keeps its previous content.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class CustomLevelPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _levelCanvas;

    [SerializeField]
    private CanvasGroup _folderCanvas;

    [SerializeField]
    private CanvasGroup _errorCanvas;

    [SerializeField]
    private CanvasGroup _basicCanvas;

    [SerializeField]
    private TMP_Text _levelName;

    [SerializeField]
    private TMP_Text _musicArtist;

    [SerializeField]
    private TMP_Text _chartAuthor;

    [SerializeField]
    private CustomLevelStatsDisplay _stats;

    [SerializeField]
    private TMP_Text _estimatedDifficulty;

    [SerializeField]
    private TMP_Text _description;

    [SerializeField]
    private TMP_Text _error;

    [SerializeField]
    private TMP_Text _errorFilename;

    [SerializeField]
    private TMP_Text _longError;

    [SerializeField]
    private TMP_Text _basicMessage;

    [SerializeField]
    private TMP_Text _folderName;

    [SerializeField]
    private TMP_Text _folderSongCount;

    [SerializeField]
    private TMP_Text _folderContents;

    [SerializeField]
    private CustomBannerDisplay _banner;

    /// <summary>
    /// A new array is built on each access, and ShowCanvas walks all four entries, so every canvas
    /// must be assigned in the inspector or setting alpha on a null entry throws.
    /// </summary>
    private CanvasGroup[] _canvases => new CanvasGroup[] { _levelCanvas, _folderCanvas, _errorCanvas, _basicCanvas };

    private void ShowCanvas(CanvasGroup activeCanvas)
    {
        foreach (CanvasGroup c in _canvases)
        {
            // Hidden canvases stay active but get zero alpha and lose interactability and raycast
            // blocking, so invisible buttons cannot take clicks meant for the shown canvas.
            c.alpha = (c == activeCanvas) ? 1.0f : 0.0f;
            c.interactable = (c == activeCanvas);
            c.blocksRaycasts = (c == activeCanvas);
        }
    }

    /// <summary>
    /// The key of the level's saved status and coins: name, "-", hash, as CustomLevelStats builds
    /// it. A row whose file could not be read has no name.
    /// </summary>
    public static string GetLevelKey(CustomLevelBrowser.LevelData levelData)
    {
        // String concatenation treats a null name as empty, so an unreadable row still yields a
        // key that starts with "-" followed by the hash.
        return levelData.LevelMetadata?.LevelName + "-" + levelData.Hash;
    }

    public void ShowFor(CustomLevelBrowser.Data data)
    {
        // Type patterns are tried in order; the default case leaves whatever canvas was last
        // shown.
        switch (data)
        {
            case CustomLevelBrowser.LevelData levelData:
                ShowForLevel(levelData);
                break;

            case CustomLevelBrowser.FolderData folderData:
                ShowForFolder(folderData);
                break;

            case CustomLevelBrowser.OpenFolderData:
                ShowForOpenFolder();
                break;

            case CustomLevelBrowser.BackData backData:
                ShowForBack(backData);
                break;

            case CustomLevelBrowser.ImportLevelData:
                ShowForImportLevels();
                break;

            default:
                break;
        }
    }

    private void ShowForLevel(CustomLevelBrowser.LevelData data)
    {
        // The error check comes first so that metadata, stats and music data are read only for
        // rows that loaded.
        if (data.Error != null)
        {
            DisplayForSongError(data);
            return;
        }

        ShowCanvas(_levelCanvas);
        _levelName.text = SwitchProfanityFilter.Filter(data.LevelMetadata.LevelName);
        _musicArtist.text = GlobalAutoLoad.Translate("customlevel_bymusicartist", SwitchProfanityFilter.Filter(data.LevelMetadata.MusicArtist));
        // The author name is wrapped in a TextMeshPro rich-text color tag before being inserted
        // into the translated sentence, so only the name is tinted.
        string chartAuthor = "<color=#ff80ff>" + SwitchProfanityFilter.Filter(data.LevelMetadata.ChartAuthor) + "</color>";
        _chartAuthor.text = GlobalAutoLoad.Translate("customlevel_chartauthordisplay", chartAuthor);
        _description.text = SwitchProfanityFilter.Filter(data.LevelMetadata.Description);
        // The estimate combines the average rate of actions with the rate in the busiest section.
        var estimatedDifficulty = CustomLevelStats.EstimatedDifficulty(data.Stats.ActionsPerSecond, data.Stats.ActionsPerSecondHighestSection);
        _estimatedDifficulty.text = CustomLevelStats.EstimatedDifficultyText(estimatedDifficulty);
        _stats.ShowFor(data.Stats, data.MusicData.Bpm);
        _banner.ShowFor(data.LevelMetadata.BannerTexture);
    }

    private void DisplayForSongError(CustomLevelBrowser.LevelData data)
    {
        ShowCanvas(_errorCanvas);
        _error.text = data.Error;
        _errorFilename.text = data.Filename;
        _longError.text = data.LongError;
    }

    private void ShowForFolder(CustomLevelBrowser.FolderData data)
    {
        ShowCanvas(_folderCanvas);
        _folderName.text = data.Name;
        _folderSongCount.text = GlobalAutoLoad.Translate("customlevel_folderlevelcount", data.TotalLevelCount);

        // Each subfolder line shows an icon, the name and its total level count, for example "Pack
        // (12)".
        var subfolders = data.Subfolders.Select(subfolder => $"<sprite name=\"fonticons_2\"> {subfolder.Name} ({subfolder.TotalLevelCount})");
        // Failed levels have no metadata, so they are listed by filename with a different icon.
        var levels = data.Levels.Select(
            level => (level.Error == null) ? "<sprite name=\"fonticons_0\"> " + level.LevelMetadata.LevelName : "<sprite name=\"fonticons_6\"> " + level.Filename
        );

        // Subfolders come before levels, one per line; an empty folder leaves the text empty.
        _folderContents.text = string.Join('\n', subfolders.Concat(levels));
    }

    /// <summary>
    /// The three action entries share the basic canvas and differ only in their translated message.
    /// </summary>
    private void ShowForImportLevels()
    {
        ShowCanvas(_basicCanvas);
        _basicMessage.text = GlobalAutoLoad.Translate("menu_description_importlevels");
    }

    private void ShowForOpenFolder()
    {
        ShowCanvas(_basicCanvas);
        _basicMessage.text = GlobalAutoLoad.Translate("menu_description_opencustomlevelfolder");
    }

    private void ShowForBack(CustomLevelBrowser.BackData data)
    {
        ShowCanvas(_basicCanvas);
        _basicMessage.text = GlobalAutoLoad.Translate("menu_description_backtomenu");
    }
}
