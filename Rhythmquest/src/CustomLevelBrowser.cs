/*
 * Builds a scrollable, collapsible list of custom levels from the custom levels directory, and
 * lets the player browse, preview and launch them. Activate starts an async scan (BuildDatabase,
 * then GetFolderData, then GetLevelData) and starts the DoShow coroutine. DoShow waits for the
 * scan and lays out the rows in a fixed order: Back, the folder tree depth-first, Import, then
 * Open folder. Each row pairs a pooled CustomLevelButton with a ButtonData at the same index in
 * _buttons and _buttonDatas, and a folder collapses by raising HideCount on the rows in its block.
 * After that, each Update eases the scroller and the row positions, steps toward a clicked row,
 * and turns held navigation input into repeated moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using TorvaLix;
using Rhythmquest;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CustomLevelBrowser : MenuController {
    /// <summary>
    /// Seconds between single-row steps when the selection walks toward a clicked row in
    /// UpdateTargetScroll; for example, a click five rows away takes about 0.45 seconds to arrive.
    /// </summary>
    private const float kScrollInterval = 0.09f;

    [SerializeField]
    private CustomLevelPanel _panel;

    [SerializeField]
    private CustomLevelButton _buttonPrefab;

    [SerializeField]
    private Transform _buttonParent;

    [SerializeField]
    private RectTransform _scroller;

    [SerializeField]
    private RectTransform _scrollTarget;

    /// <summary>
    /// Pool of row buttons that is only ever grown. It can be longer than _buttonDatas, and the
    /// extra buttons are hidden. Index i here and in _buttonDatas describe the same row.
    /// </summary>
    private List<CustomLevelButton> _buttons = new();
    private List<ButtonData> _buttonDatas = new();

    private FolderData _database;
    private int _selectedIndex;
    /// <summary>
    /// Rows in use for the current list. DoShow adds a ButtonData each time it increments this, so
    /// it ends up equal to _buttonDatas.Count, and the wrap-around modulo in DoScrollUp and
    /// DoScrollDown depends on that.
    /// </summary>
    private int _activeButtonCount;

    /// <summary>
    /// Current y position of the scroller, eased toward the selected row in UpdateScroll.
    /// </summary>
    private float _scrollOffset;

    /// <summary>
    /// Row the selection is walking toward. While it differs from _selectedIndex, scroll input and
    /// clicks are ignored.
    /// </summary>
    private int    _targetScroll;
    private float  _scrollTime;

    /// <summary>
    /// Fixes initialization issue preventing annoying bouncing at the
    /// start due to accumulation of Time. Basically just Lerp/MoveTowards
    /// wait until first pass done instead of updating in the middle of it
    /// </summary>
    private bool _initialized;

    private AudioSource _previewSource;

    /// <summary>
    /// Key-repeat timers for held navigation. A value of 0 means a fresh press, a positive value is
    /// time left before the next move, and a negative value means the delay has run out while the
    /// direction is still held.
    /// </summary>
    private float _upDelayTime;
    private float _downDelayTime;
    /// <summary>
    /// Key of the level launched last. DoShow reselects that level once and then clears this.
    /// </summary>
    public static string JustPlayedLevel = null;

    /// <summary>
    /// Paths of folders the player has opened. The set is static, so it outlives this browser and
    /// reopens those folders on the next activation.
    /// </summary>
    public static HashSet<string> OpenFolderPaths = new();
    private bool _preselectImport;

    public override void Activate(float transitionDuration = 0) {
        // Read before base.Activate runs, so it reflects the menu key this browser was entered
        // with.
        _preselectImport = MenuController.CurrentKey == "customlevelbrowserimporter";

        base.Activate(transitionDuration);

        _initialized = false;

        // GetFolderData lists this directory, and Directory.GetDirectories throws when the
        // directory does not exist.
        if (!Directory.Exists(LevelUtils.CustomLevelsDir)) {
            Directory.CreateDirectory(LevelUtils.CustomLevelsDir);
        }

        // BuildDatabase is async void and returns before the scan ends, so DoShow polls _database
        // until it is set.
        BuildDatabase();

        StartCoroutine(DoShow());
    }

    /// <summary>
    /// Appends rows depth-first: the folder's own row, then each subfolder's whole block, then its
    /// levels. ToggleFolder and RowCount depend on this layout, where a folder's rows form one
    /// contiguous block right after it. HideCount starts at the item's depth, so a row at depth 2
    /// starts hidden behind two closed folders.
    /// </summary>
    void AddButtonsForFolder(FolderData folderData) {
        //Dont show folder for root
        if (folderData.Depth >= 0) {
            // Copied into a local so the closure keeps this row's index rather than the later
            // value of the field.
            int buttonIndex = _activeButtonCount;
            _buttonDatas.Add(new ButtonData() {
                Action = () => {
                    ToggleFolder(buttonIndex);
                },
                Data = folderData,
                HideCount = folderData.Depth,
            });

            CustomLevelButton btn = GetOrCreateButton(_activeButtonCount++);
            btn.ShowSingle($"<sprite name=\"fonticons_2\"> {folderData.Name} ({folderData.TotalLevelCount})");
            btn.ShowArrow(false);
        }

        foreach (FolderData subfolder in folderData.Subfolders) {
            AddButtonsForFolder(subfolder);
        }

        //Do all actions for this folder
        foreach (LevelData levelData in folderData.Levels) {
            _buttonDatas.Add(new ButtonData() {
                Action = () => {
                    PlayLevel(levelData);
                },
                Data = levelData,
                HideCount = levelData.Depth,
            });

            GetOrCreateButton(_activeButtonCount++).ShowForLevel(levelData);
        }
    }

    /// <summary>
    /// The order here fixes the row indices. Back is row 0, so OnUiCancel can treat row 0 as Back.
    /// The folder tree comes next, then Import, and Open folder is always last.
    /// </summary>
    IEnumerator DoShow() {
        while (_database == null) {
            yield return new WaitForEndOfFrame();
        }

        _buttonDatas.Clear();

        _activeButtonCount = 0;
        _buttonDatas.Add(new ButtonData() {
            Action = Back,
            Data = new BackData()
        });
        CustomLevelButton backButton = GetOrCreateButton(_activeButtonCount++);
        backButton.ShowSingle("<sprite name=\"fonticons_3\"> " + GlobalAutoLoad.Translate("menu_navigatebacktomenu"));

        AddButtonsForFolder(_database);

        //Show import button
        int index = 1;
        _buttonDatas.Add(new ButtonData() {
            Action = ImportLevels,
            Data = new ImportLevelData()
        });
        CustomLevelButton importButton = GetOrCreateButton(_activeButtonCount++);
        importButton.ShowSingle("<sprite name=\"fonticons_7\"> " + GlobalAutoLoad.Translate("menu_importlevels"));

        // Runs before the just-played lookup so that OpenFoldersFor only has to open folders that
        // are still closed.
        RestoreOpenFolders();

        if (_preselectImport) {
            // The Open folder row is not added yet, so the last row at this point is Import.
            index = _buttonDatas.Count - 1;
        } else if (JustPlayedLevel != null) {
            int foundIndex =
                _buttonDatas.FindIndex(data => data.Data is LevelData levelData && CustomLevelPanel.GetLevelKey(levelData) == JustPlayedLevel);
            if (foundIndex >= 0) {
                index = foundIndex;
                // Opens every folder that contains the level, so the reselected row is visible.
                OpenFoldersFor(foundIndex);
            }
            JustPlayedLevel = null;
        }

        //Show open folder button
        _buttonDatas.Add(new ButtonData() {
            Action = OpenLevelFolder,
            Data = new OpenFolderData()
        });

        CustomLevelButton openButton = GetOrCreateButton(_activeButtonCount++);
        openButton.ShowSingle("<sprite name=\"fonticons_2\"> " + GlobalAutoLoad.Translate("menu_customlevels_openfolder"));

        UpdateSelection(index);
        _targetScroll = _selectedIndex;

        UpdatePreview();

        // Hides pooled buttons left over from a longer list on an earlier activation.
        for (int i = _activeButtonCount; i < _buttons.Count; i++) {
            _buttons[i].Hide();
        }

        // Places rows instantly and snaps the scroller before _initialized is set, so the first
        // Update eases from the final layout instead of from stale positions.
        UpdateButtons(true);
        SnapScroll();
        _initialized = true;
    }


    protected override void Awake() {
        base.Awake();
        _previewSource = this.GetRequiredComponent<AudioSource>();
    }

    /// <summary>
    /// These subscriptions are removed in OnDestroy. While the browser is not the current menu,
    /// OnNavigate and OnScroll return early.
    /// </summary>
    protected override IEnumerator Start() {
        InputSchemeManager.NavigatePerformed += OnNavigate;
        InputSchemeManager.InputActions.UI.ScrollWheel.performed += OnScroll;

        _previewSource.outputAudioMixerGroup = AudioManager.MusicGroup;

        return base.Start();
    }


    protected override void OnDestroy() {
        base.OnDestroy();

        foreach (CustomLevelButton btn in _buttons) {
            btn.onClick.RemoveAllListeners();
        }

        InputSchemeManager.NavigatePerformed -= OnNavigate;
        InputSchemeManager.InputActions.UI.ScrollWheel.performed -= OnScroll;
    }

    protected override void Update() {
        base.Update();

        if (Current != this) { //not sure why but this function is getting called even when not opened
            return;
        }

        if (!_initialized) {
            return;
        }

        // Order matters: the scroller follows the current selection, then the click-driven step
        // and the held input may change the selection, and then the rows move toward their layout.
        UpdateScroll();

        UpdateTargetScroll();
        UpdateInput();
        UpdateButtons(false);
    }

    void RestoreOpenFolders() {
        // Opening a folder only lowers HideCount on the rows in its block, so the order in which
        // nested folders are reopened does not change the result.
        for (int i = 0; i < _buttonDatas.Count; i++) {
            if (_buttonDatas[i].Data is FolderData folderData) {
                if (!_buttonDatas[i].IsOpen && OpenFolderPaths.Contains(folderData.Path)) {
                    ToggleFolder(i);
                }
            }
        }
    }

    /// <summary>
    /// Opens each closed folder above index whose block reaches index, meaning every ancestor of
    /// that row. For example, a folder at row 3 with RowCount 4 covers rows 4 to 7, so index 6
    /// opens it.
    /// </summary>
    void OpenFoldersFor(int index) {
        for (int i = 0; i < index; i++) {
            if (_buttonDatas[i].Data is FolderData folderData) {
                if (!_buttonDatas[i].IsOpen && i + RowCount(folderData) >= index) {
                    ToggleFolder(i);
                }
            }
        }
    }

    void ImportLevels() {
        MenuButton.ClickHandler("switch_customlevelbrowserimporter");
    }

    void OnNavigate(Vector2 vector) {
        if (InputSchemeManager.InputDisabled) {
            return;
        }

        if (Current != this) {
            return;
        }

        if (vector.x < 0) {
            MoveLeft();
        } else if (vector.x > 0) {
            MoveRight();
        }
    }

    void UpdateInput() {
        if (SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning) {
            return;
        }

        // Trace for a held direction: the first frame moves at once and sets 0.4. When that runs
        // below zero, the next move sets 0.05 and keeps repeating. Letting go resets the timer to
        // 0.
        if (InputSchemeManager.NavigateVector.y < 0) {
            if (_downDelayTime <= 0) {
                ScrollDown(true);
                if (_downDelayTime == 0) {
                    _downDelayTime = 0.4f;
                } else {
                    _downDelayTime = 0.05f;
                }
            }
        } else {
            _downDelayTime = 0;
        }

        if (_downDelayTime > 0) {
            _downDelayTime -= Time.unscaledDeltaTime;
            // A timer that lands exactly on 0 would look like a fresh press and wait 0.4 seconds
            // again, so it is pushed negative to keep the 0.05 repeat.
            if (_downDelayTime == 0) { _downDelayTime = -0.1f; }
        }

        if (InputSchemeManager.NavigateVector.y > 0) {
            if (_upDelayTime <= 0) {
                ScrollUp(true);
                if (_upDelayTime == 0) {
                    _upDelayTime = 0.4f;
                } else {
                    _upDelayTime = 0.05f;
                }
            }
        } else {
            _upDelayTime = 0;
        }

        if (_upDelayTime > 0) {
            _upDelayTime -= Time.unscaledDeltaTime;
            if (_upDelayTime == 0) { _upDelayTime = -0.1f; }
        }
    }

    /// <summary>
    /// Moves one row per kScrollInterval toward _targetScroll. Subtracting the interval instead of
    /// zeroing it carries the leftover time, so frame rate does not change the pace. The timer only
    /// advances while a walk is in progress.
    /// </summary>
    void UpdateTargetScroll() {
        if (_targetScroll == _selectedIndex) {
            return;
        }

        if (_scrollTime >= kScrollInterval) {
            if (_targetScroll < _selectedIndex) {
                DoScrollUp(false);
            } else {
                DoScrollDown(false);
            }

            AudioManager.PlaySound("Sfx/ui_move");
            _scrollTime -= kScrollInterval;
        }

        _scrollTime += Time.deltaTime;
    }

    public override void OnUiCancel(InputAction.CallbackContext context, Selectable cancelSelectable) {
        //If we are at the first button
        if (_selectedIndex == 0) {
            // Row 0 is always Back, so cancelling on it leaves the menu through that row's action.
            _buttons[0].TriggerClick();
        } else {
            //Otherwise, jump to first button
            UpdateSelection(0);
            _targetScroll = _selectedIndex;
            AudioManager.PlayUi("Sfx/fly_end");
            UpdatePreview();
        }
    }

    /// <summary>
    /// Scans subfolders and .rql files concurrently, with children one depth deeper.
    /// TotalLevelCount adds the nested totals, and levels that failed to parse are counted too. For
    /// example, 2 files plus subfolders totalling 3 and 1 gives 6.
    /// </summary>
    async Task<FolderData> GetFolderData(string path, int depth) {
        string[] folders = Directory.GetDirectories(path);
        string[] filePaths = Directory.GetFiles(path, "*.rql");

        FolderData[] folderDatas =
            await Task.WhenAll(folders.Select(dir => GetFolderData(dir, depth + 1)));

        LevelData[] levelDatas =
            await Task.WhenAll(filePaths.Select(file => GetLevelData(file, depth + 1)));

        int totalLevelCount =
            levelDatas.Count() + folderDatas.Sum(folder => folder.TotalLevelCount);

        return new FolderData {
            Name = new DirectoryInfo(path).Name,
            Path = path,
            Subfolders = folderDatas,
            Levels = levelDatas,
            TotalLevelCount = totalLevelCount,
            Depth = depth,
        };
    }

    async void BuildDatabase() {
        // Cleared first so that DoShow waits for this scan rather than showing a database from an
        // earlier activation.
        _database = null;
        _database = await GetFolderData(LevelUtils.CustomLevelsDir, -1);
    }

    /// <summary>
    /// Any exception from loading or parsing is turned into a row with Error and LongError set.
    /// Only Filename, Path-less Depth and the errors are filled then, and PlayLevel refuses such
    /// rows.
    /// </summary>
    async Task<LevelData> GetLevelData(string path, int depth) {
        path = LevelUtils.NormalizePath(path);

        try {
            CustomLevelProto level = LevelUtils.LoadRql(path);
            EditorState editorState = EditorState.FromProto(level.EditorState, false);

            await editorState.LoadForBrowser();

            string audioExtension = Path.GetExtension(editorState.Music.Filename);

            return new LevelData {
                Filename = Path.GetFileName(path),
                AudioType = EditorCommon.GetAudioType(audioExtension),
                Path = path,
                MusicData = editorState.Music,
                LevelMetadata = editorState.LevelData,
                Stats = level.Stats,
                Hash = level.Hash,
                Error = null,
                CoinScore =
                    CustomLevelStats.GetCoinScore(editorState.LevelData.LevelName, level.Hash, level.Stats.CoinCount, Difficulty.Normal),
                LevelStatus =
                    CustomLevelStats.GetLevelStatus(editorState.LevelData.LevelName, level.Hash, Difficulty.Normal),
                Depth = depth,
            };
        } catch (Exception e) {
            return new LevelData {
                Filename = Path.GetFileName(path),
                Error = GlobalAutoLoad.Translate("error_parsecustomlevel"),
                LongError = e.Message,
                Depth = depth,
            };
        }
    }

    void OnScroll(InputAction.CallbackContext context) {
        if (InputSchemeManager.InputDisabled) {
            return;
        }

        if (Current != this) {
            return;
        }

        // Wheel input only scrolls while the pointer is over the list area. It uses clamped
        // movement without wrap-around.
        if (!MouseShouldScroll()) {
            return;
        }

        float scrollDelta = context.ReadValue<Vector2>().y;
        if (scrollDelta > 0) {
            ScrollUp(false);
        } else if (scrollDelta < 0) {
            ScrollDown(false);
        }
    }

    bool MouseShouldScroll() {
        Vector3 mousePos = InputSchemeManager.InputActions.UI.Point.ReadValue<Vector2>();
        // Gives ScreenToWorldPoint a distance of one unit in front of the camera, since a point at
        // z 0 would sit on the camera plane.
        mousePos.z = 1f;
        mousePos = Camera.main.ScreenToWorldPoint(mousePos);

        Vector2 localPos = _scrollTarget.InverseTransformPoint(mousePos);

        return _scrollTarget.rect.Contains(localPos);
    }

    /// <summary>
    /// Sets only the index. Callers keep _targetScroll in step themselves and start the preview
    /// separately.
    /// </summary>
    void UpdateSelection(int newIndex) {
        _selectedIndex = newIndex;

        for (int i = 0; i < _buttons.Count; i++) {
            if (i == newIndex) {
                _buttons[i].SetActive(true);
                _buttons[i].Select();
                // Moving the selected row to the end of its parent draws it above the rows it
                // overlaps.
                _buttons[i].transform.SetAsLastSibling();
            } else {
                _buttons[i].SetActive(false);
            }
        }

        _panel.ShowFor(_buttonDatas[newIndex].Data);
    }

    async void UpdatePreview() {
        if (_buttonDatas[_selectedIndex].Data is not LevelData data) {
            _previewSource.Stop();
            MenuSceneController.SetFadeVolume(1);
            return;
        }

        // A preview is an Ogg Vorbis file with the same name as the level and the .rqp extension.
        // When the row is not a level or the file is missing, menu music is restored at full fade
        // volume.
        string oggPath = Path.ChangeExtension(data.Path, ".rqp");
        if (!File.Exists(oggPath)) {
            _previewSource.Stop();
            MenuSceneController.SetFadeVolume(1);
            return;
        }

        Uri uri = Utils.GetUri(oggPath);
        using UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.OGGVORBIS);

        ((DownloadHandlerAudioClip)request.downloadHandler).streamAudio = true;

        // The using declaration disposes the request on every return path, including the
        // stale-selection return below.
        await request.SendWebRequest();
        // A selection made while this loaded has started its own preview.
        if (_buttonDatas[_selectedIndex].Data != data) {
            return;
        }
        AudioClip clip = DownloadHandlerAudioClip.GetContent(request);
        // Fade volume goes to 0 while the looping preview plays, and back to 1 when a row without
        // a preview is selected.
        MenuSceneController.SetFadeVolume(0);
        _previewSource.clip = clip;
        _previewSource.loop = true;
        _previewSource.Play();
    }

    void SnapScroll() {
        // Buttons sit at negative y, so shifting the scroller by the opposite amount puts the
        // selected row at the scroller's origin.
        _scrollOffset = -_buttons[_selectedIndex].RectTransform.anchoredPosition.y;
        _scroller.anchoredPosition = new Vector3(0, _scrollOffset, 0);
    }

    void UpdateScroll() {
        float targetOffset = -_buttons[_selectedIndex].RectTransform.anchoredPosition.y;

        //Basic Lerp movement
        _scrollOffset = Mathf.Lerp(_scrollOffset, targetOffset, Time.deltaTime * 10);

        //Basic MoveTowards to snap - and delayed so it catches up after the bounce
        _scrollOffset = Mathf.MoveTowards(_scrollOffset, targetOffset, Time.deltaTime * 10);

        _scroller.anchoredPosition = new Vector3(0, _scrollOffset, 0);
    }

    void UpdateButtons(bool instant) {
        if (_buttons.Count <= 0) {
            return;
        }

        //First button is back button, which takes it outside the viewport and doesnt attach like other buttons
        float offset = -(_buttons[0].RectTransform.sizeDelta.y - 10);

        // Each visible row is placed one button height minus 10 below the previous one, so
        // neighbours overlap by 10. With 80-high rows, row 0 sits at y 0, row 1 at -70 and row 2
        // at -140. A hidden row does not advance the offset, so it collapses onto the last visible
        // row while fading out.
        for (int i = 0; i < _buttons.Count; i++) {
            if (i >= _buttonDatas.Count) {
                _buttons[i].gameObject.SetActive(false);
                continue;
            }

            if (_buttonDatas[i].HideCount <= 0) {
                offset += _buttons[i].RectTransform.sizeDelta.y - 10;

                // Alpha changes by 4 per unscaled second, so a fade in or out takes a quarter
                // second.
                _buttons[i].CanvasGroup.alpha = Mathf.Clamp01(_buttons[i].CanvasGroup.alpha + Time.unscaledDeltaTime * 4);
                _buttons[i].gameObject.SetActive(true);
            } else {
                _buttons[i].CanvasGroup.alpha = Mathf.Clamp01(_buttons[i].CanvasGroup.alpha - Time.unscaledDeltaTime * 4);
                if (_buttons[i].CanvasGroup.alpha <= 0) {
                    _buttons[i].gameObject.SetActive(false);
                }
            }

            // Indents 15 units per depth level, with root-level rows at 0.
            Vector2 targetPos = new(15 * _buttonDatas[i].Data.Depth, -offset);

            if (instant) {
                _buttons[i].RectTransform.anchoredPosition = targetPos;
            } else {
                Vector2 buttonPos = _buttons[i].RectTransform.anchoredPosition;
                buttonPos = Vector2.Lerp(buttonPos, targetPos, Time.unscaledDeltaTime * 10);
                buttonPos = Vector2.MoveTowards(buttonPos, targetPos, Time.unscaledDeltaTime * 10);
                _buttons[i].RectTransform.anchoredPosition = buttonPos;
            }
        }
    }

    /// <summary>
    /// Grows the pool until index exists. Listeners are attached once per button and report the
    /// button's own pool index, which doubles as its row index on every activation.
    /// </summary>
    CustomLevelButton GetOrCreateButton(int index) {
        while (index >= _buttons.Count) {
            CustomLevelButton button = Instantiate(_buttonPrefab, _buttonParent);
            _buttons.Add(button);
            int buttonIndex = _buttons.Count - 1;
            button.PointerDown += () => PointerDown(buttonIndex);
            button.onClick.AddListener(() => OnButtonClick(buttonIndex));
        }

        return _buttons[index];
    }

    void Back() {
        MenuButton.ClickHandler("back");
    }

    /// <summary>
    /// HideCount counts the closed folders above a row, and the row shows only at 0. Closing adds
    /// one to every row in the block, so a row inside two closed folders stays hidden until both
    /// are opened.
    /// </summary>
    void ToggleFolder(int buttonIndex) {
        FolderData folderData = _buttonDatas[buttonIndex].Data as FolderData;

        _buttonDatas[buttonIndex].IsOpen = !_buttonDatas[buttonIndex].IsOpen;
        if (_buttonDatas[buttonIndex].IsOpen) {
            OpenFolderPaths.Add(folderData.Path);
        } else {
            OpenFolderPaths.Remove(folderData.Path);
        }

        int hideCountDelta = _buttonDatas[buttonIndex].IsOpen ? -1 : 1;
        // The affected range is this row's whole block, nested subfolders' rows included. This
        // relies on AddButtonsForFolder writing a folder's rows as one contiguous block after it.
        // With 2 levels and 1 subfolder holding 1 level, rows buttonIndex+1 to buttonIndex+4 change.
        for (int i = buttonIndex + 1; i <= buttonIndex + RowCount(folderData); i++) {
            _buttonDatas[i].HideCount += hideCountDelta;
        }

        // The arrow shows the open state. Rows fade and move over the next frames through
        // UpdateButtons.
        _buttons[buttonIndex].ShowArrow(_buttonDatas[buttonIndex].IsOpen);

        UpdateButtons(false);
    }

    /// <summary>
    /// Rows in a folder's block after its own row: its levels, and each subfolder's row followed
    /// by that subfolder's block.
    /// </summary>
    static int RowCount(FolderData folderData) {
        // Each subfolder adds its own row plus its block. For example, 1 level and a subfolder
        // holding 2 levels gives 1 + (1 + 2) = 4.
        return folderData.Levels.Length + folderData.Subfolders.Sum(subfolder => 1 + RowCount(subfolder));
    }

    void OpenLevelFolder() {
        TorvaLix.Utils.OpenExplorerFolder(LevelUtils.CustomLevelsDir);
    }

    /// <summary>
    /// Rows whose file failed to parse do nothing. The key saved here lets DoShow reselect this
    /// level on return, and a level that is missing or marked NotPlayed in the save is marked
    /// Played before the scene transition.
    /// </summary>
    void PlayLevel(LevelData levelData) {
        if (levelData.Error != null) {
            return;
        }

        AudioManager.PlayUi("Sfx/confirm");

        string id = CustomLevelPanel.GetLevelKey(levelData);
        JustPlayedLevel = id;

        //If the level is unbeat, mark it as read
        if (!SaveData.Current.NormalScores.CustomLevelStatuses.TryGetValue(id, out SaveData.LevelStatus status) ||
            status == SaveData.LevelStatus.NotPlayed) {
            SaveData.Current.NormalScores.CustomLevelStatuses[id] = SaveData.LevelStatus.Played;
            GlobalAutoLoad.SaveAsync();
        }

        CustomLevelController.PathToLoad = levelData.Path;
        SceneTransitioner.Transition("customlevel");
    }

    /// <summary>
    /// Repeats while it lands on hidden rows. Clamped mode always stops, because row 0 and the last
    /// row have HideCount 0. Wrap mode turns -1 into the last row through (index + count) % count.
    /// </summary>
    void DoScrollUp(bool wrap) {
        do {
            _selectedIndex--;
            if (wrap) {
                UpdateSelection((_selectedIndex + _activeButtonCount) % _activeButtonCount);
            } else {
                UpdateSelection(Mathf.Clamp(_selectedIndex, 0, _activeButtonCount - 1));
            }
        } while (_buttonDatas[_selectedIndex].HideCount > 0);

        UpdatePreview();
    }

    void DoScrollDown(bool wrap) {
        do {
            _selectedIndex++;
            if (wrap) {
                UpdateSelection((_selectedIndex + _activeButtonCount) % _activeButtonCount);
            } else {
                UpdateSelection(Mathf.Clamp(_selectedIndex, 0, _activeButtonCount - 1));
            }
        } while (_buttonDatas[_selectedIndex].HideCount > 0);

        UpdatePreview();
    }

    /// <summary>
    /// Ignored while a click-driven walk is in progress. The move sound plays only when the index
    /// changed, so a clamped press at the end of the list stays silent.
    /// </summary>
    void ScrollUp(bool wrap) {
        if (_selectedIndex != _targetScroll) {
            return;
        }

        int oldIndex = _selectedIndex;
        DoScrollUp(wrap);

        if (_selectedIndex != oldIndex) {
            AudioManager.PlaySound("Sfx/ui_move");
        }

        _targetScroll = _selectedIndex;
    }

    void ScrollDown(bool wrap) {
        if (_selectedIndex != _targetScroll) {
            return;
        }

        int oldIndex = _selectedIndex;
        DoScrollDown(wrap);
        _targetScroll = _selectedIndex;

        if (_selectedIndex != oldIndex) {
            AudioManager.PlaySound("Sfx/ui_move");
        }
    }

    /// <summary>
    /// An open folder closes itself. Otherwise the selection walks upward to the first row with a
    /// smaller depth, which is the containing folder's row because a folder's row comes right
    /// before its block. Depth-0 rows do nothing.
    /// </summary>
    void MoveLeft() {
        if (_buttonDatas[_selectedIndex].Data is FolderData && _buttonDatas[_selectedIndex].IsOpen) {
            _buttons[_selectedIndex].TriggerClick();
            return;
        }

        if (_buttonDatas[_selectedIndex].Data.Depth > 0) {
            int decreaseTo = _buttonDatas[_selectedIndex].Data.Depth - 1;
            while (_buttonDatas[_selectedIndex].Data.Depth > decreaseTo) {
                UpdateSelection(_selectedIndex - 1);
                _targetScroll = _selectedIndex;
            }

            AudioManager.PlaySound("Sfx/ui_move");
            UpdatePreview();
        }
    }

    /// <summary>
    /// A closed folder opens. An open folder moves the selection into its first child, which
    /// ScrollDown reaches by skipping hidden rows. Other rows ignore this.
    /// </summary>
    void MoveRight() {
        if (_buttonDatas[_selectedIndex].Data is FolderData) {
            if (_buttonDatas[_selectedIndex].IsOpen) {
                ScrollDown(false);
            } else {
                _buttons[_selectedIndex].TriggerClick();
            }
        }
    }

    /// <summary>
    /// PointerDown has already pointed _targetScroll at the pressed row, so a click runs that row's
    /// action only once the selection has reached it.
    /// </summary>
    void OnButtonClick(int i) {
        if (_selectedIndex != _targetScroll) {
            return;
        }

        _buttonDatas[i].Action?.Invoke();
    }

    void PointerDown(int i) {
        if (_selectedIndex != _targetScroll) {
            return;
        }

        _targetScroll = i;
        // Setting the timer to a full interval makes the first step happen on the next Update,
        // with no wait.
        _scrollTime = kScrollInterval;
        _buttons[_targetScroll].ScrollPressing();
    }

    /// <summary>
    /// One per row, at the same index as its button. HideCount counts closed folders above the row,
    /// and IsOpen is only used on folder rows.
    /// </summary>
    public class ButtonData {
        public Data Data;
        public Action Action;
        public int HideCount;
        public bool IsOpen;
    }

    public abstract class Data {
        /// <summary>
        /// Root-level items have depth 0, and each subfolder level adds one. Back, Import and Open
        /// folder keep the default of 0.
        /// </summary>
        public int Depth;
    }

    public class LevelData : Data {
        public string Filename;
        public string Path;
        public AudioType AudioType;
        /// <summary>
        /// Non-null when the file failed to parse. In that case the music, metadata, stats and
        /// score fields stay unset.
        /// </summary>
        public string Error;
        public string LongError;
        public EditorState.MusicData MusicData;
        public EditorState.LevelMetadata LevelMetadata;
        public CustomLevelStatsProto Stats;
        public string Hash;

        public int CoinScore;
        public SaveData.LevelStatus LevelStatus;
    }

    public class FolderData : Data {
        public string Name;
        public string Path;
        /// <summary>
        /// Levels in this folder and in all of its subfolders, including ones that failed to parse.
        /// The count is shown in the folder's row label.
        /// </summary>
        public int TotalLevelCount;

        public FolderData[] Subfolders;
        public LevelData[] Levels;
    }

    /// <summary>
    /// Marker types that let the panel and the selection code tell the fixed rows apart.
    /// </summary>
    public class BackData : Data { }
    public class OpenFolderData : Data { }
    public class ImportLevelData : Data { }
}
