using UnityEngine;

namespace CardGameFramework
{
    /// <summary>
    /// Process reading/writing of the player's game data.
    /// Save game state on device's persistent data directory.
    /// </summary>
    public class PlayerStateController : MonoBehaviour
    {
        private static string m_writePath = null;
        public static CardGameData m_CardGameData;
        private static int checkSaveData = -1;
        /// <summary>
        /// The same file name is used for writing, reading and deleting.
        /// </summary>
        private static string SavedDataFileName
        {
            get { return "Pyramid_Solitaire_Data.json"; }
        }

        public static string writePath
        {
            get
            {
                if (string.IsNullOrEmpty(m_writePath))
                {
                    // Computed lazily because Application.persistentDataPath is read on first use
                    // rather than in a static initializer.
                    m_writePath = System.IO.Path.Combine(Application.persistentDataPath, SavedDataFileName);
                }
                return m_writePath;
            }
        }
        public static bool HasSavedData
        {
            get
            {
                if (checkSaveData == -1)
                {
                    // The first read consumes the file: CheckSaveData loads it into
                    // PyramidLogic.pyramidCardData and deletes it, so the result is cached here
                    // and later reads never touch the disk.
                    checkSaveData = CheckSaveData() ? 1 : 0;
                    return (checkSaveData == 1);
                }
                else
                    return (checkSaveData == 1);
            }
        }

        #region UI State Controller
        private void Awake()
        {
            UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
        }

        private void OnDisable()
        {
            UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
        }

        private void UIManager_OnChangeUIStateEvent(UIState newState)
        {
            // LOADING and the ad screen before a game are ignored so the transition into a game
            // neither clears the cached flag nor deletes the file.
            if (newState == UIState.LOADING || newState == UIState.SHOW_AD_BEFORE_GAME_SCREEN)
                return;

            // Any state other than GAME, including GAME_WIN and GAME_LOSE, marks the saved game as
            // used, so HasSavedData returns false after leaving play even though the data was
            // loaded once.
            if (newState != UIState.GAME)
                checkSaveData = 0;

            if (newState == UIState.GAME_WIN || newState == UIState.GAME_LOSE)
            {
                if (System.IO.File.Exists(writePath))
                    System.IO.File.Delete(writePath);
            }
        }
        #endregion

        #region Save Game Data
        /// <summary>
        /// Check if there's a game state data saved before. If one exists, load it, delete the file and return true.
        /// A file that can't be read (e.g. cut short while writing) is deleted too, and counts as none.
        /// </summary>
        /// <returns>YES if there is, NO if there is not</returns>
        private static bool CheckSaveData()
        {
            bool hasFieldData = false;

            if (System.IO.File.Exists(writePath))
            {
                string json = System.IO.File.ReadAllText(writePath);
                try
                {
                    DeserializeJsonData(json);
                    hasFieldData = true;
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Saved data can't be read: " + e.Message);
                }
                Debug.Log("delete file: " + writePath);
                System.IO.File.Delete(writePath);
            }

            return hasFieldData;
        }

        public static GameModeManager.GameMode GetSaveGameMode()
        {
            // Mode is stored as an int: 0 is Classic, any other value is Strategy. It reads
            // PyramidLogic.pyramidCardData, so HasSavedData must have loaded it first.
            if (PyramidLogic.pyramidCardData.GameMode == 0)   
                return GameModeManager.GameMode.Classic;
            else   
                return GameModeManager.GameMode.Strategy;
            
        }
        /// <summary>
        /// Save current game state in JSON
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                // Only in-play states are saved, so pausing on menus leaves any earlier file as it
                // is.
                if (UIManager.Instance.currentState == UIState.GAME
                    || UIManager.Instance.currentState == UIState.GAME_SETTINGS
                    || UIManager.Instance.currentState == UIState.HOME_OVERLAY
                    )
                {
                    SaveCards();
                } 
            }
        }

        /// <summary>
        /// Save the current card data as JSON file in Application.persistentDataPath
        /// </summary>
        private void SaveCards()
        {
            Debug.Log("Save card");
            CardGamelogic gameLogic = FindObjectOfType<CardGamelogic>();
            if (gameLogic == null)
            {
                Debug.LogError("no card controller");
                return;
            }

            string json = GetCardJson(gameLogic);
            Debug.Log("Json: " + json);

            System.IO.File.WriteAllText(writePath, json);
        }

        private string GetCardJson(CardGamelogic gameLogic)
        {
            string json = string.Empty;
            // The cast assumes the only CardGamelogic in the scene is a PyramidLogic; any other
            // subclass throws here.
            PyramidLogic pyramidLogic = (PyramidLogic)gameLogic;
            // Encodes the mode as 0 for Classic and 1 for anything else, matching the decoding in
            // GetSaveGameMode.
            int currentGameMode = (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic) ? 0 : 1;
            json = CardJson.ConvertPyramidDataToJSON(pyramidLogic, currentGameMode);
      
            return json;
        }
        #endregion

        #region Read JSON
        private static void DeserializeJsonData(string json)
        {
            PyramidLogic.pyramidCardData = Newtonsoft.Json.JsonConvert.DeserializeObject<PyramidCardGameData>(json);
            Debug.Log("Get json data for Pyramid Solitaire");
            m_CardGameData = PyramidLogic.pyramidCardData.cardGameData;
        }
        #endregion
    }
}
