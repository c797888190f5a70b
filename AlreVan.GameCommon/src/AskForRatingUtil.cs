using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using System.Threading;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using FileNotFoundException = System.IO.FileNotFoundException;
using Path = System.IO.Path;

namespace AlreVan.GameCommon
{

    /// <summary>
    /// Static state: queues players who earned a rating prompt and shows each at most
    /// NUM_PROMPTS_PER_USER times, counting prompts in a per-player file in the high-score storage
    /// container.
    /// </summary>
    public class AskForRatingUtil
    {
        private static PlayerIndex playerIndexBeingConsidered;
        /// <summary>
        /// A set, so a player who qualifies several times before being prompted is queued once.
        /// </summary>
        private static BSet<PlayerIndex> playersToPrompt = new BSet<PlayerIndex>();
        private static int numberOfPromptsAlready = 0;
        private const int MIN_SCORE_TO_PROMPT = 5000;
        private const int NUM_PROMPTS_PER_USER = 2;
        private const string PROMPTED_FILE_SUFFIX = "promptedE";

        /// <summary>
        /// This method looks at the number of points you earned (in 1 game) and will ensure
        /// the player is asked for a rating if it's such an old game that they don't have 
        /// a rating file on their hard disk, and if they earned enough points to pass the
        /// threshold to prompt them.
        /// </summary>
        public static void GotAScore(int scoreEarned, PlayerIndex playerIndex)
        {
            // Strictly greater: a score of exactly 5000 does not queue the player.
            if (scoreEarned > MIN_SCORE_TO_PROMPT)
            {
                playersToPrompt.Add(playerIndex);
            }
        }

        /// <summary>
        /// This method looks at the number of times they won a game
        /// and will ensure the player is asked for a rating if it's such an old game 
        /// that they don't have a rating file on their hard disk.
        /// </summary>
        public static void PlayerWon(PlayerIndex playerIndex)
        {
            playersToPrompt.Add(playerIndex);
        }

        /// <summary>
        /// Call this method to say that it is okay to prompt the user to rate this game.
        /// This method will only ACTUALLY ask them if they are "in the not_prompted queue".
        /// If they don't have a .pratedE file, then they are put into that queue when you call 
        /// this method.
        /// </summary>
        public static void OkayToPromptIfNeeded()
        {
            // Only one queued player is handled per call, and nothing happens while the Guide is
            // open because a second message box cannot be shown.
            if (playersToPrompt.Count > 0 && !GuideUtil.IsVisible)
            {
                PlayerIndex firstNonPromptedPlayerIndex = playersToPrompt[0];
                promptPlayerIfAllowed(firstNonPromptedPlayerIndex);
            }
        }
        
        
        /// <summary>
        /// Asks the user, or sets up the async callback if the storage device isn't ready. 
        /// Call this method only if you want to ask the user to rate this game
        /// </summary>
        private static void promptPlayerIfAllowed(PlayerIndex playerIndex)
        {
            // Stored so the asynchronous callbacks know which player they are working for.
            playerIndexBeingConsidered = playerIndex;

            // If no device is ready yet, nothing happens and the player stays queued for a later
            // call.
            if (GameBase.HighscoresStorage.PollDeviceContainer())
            {
                GameBase.StorageDevice = GameBase.HighscoresStorage.GetStorageDevice();
                StorageDeviceIsReady_UseItThenPromptPlayer(playerIndex);
            }
        }

        /// <summary>
        /// This method gets called asynchronously once the storage device selector GUI
        /// has been responded to. Once it returns, the storage device is ready and 
        /// can be used.
        /// </summary>
        private static void promptPlayerIfAllowed_callback(IAsyncResult result)
        {
            // Messages sent to the guide frequently cause the game to call its GetStorageDevice function again
            // (basically, we want to stop asking the user to select a Storage Device every second)
            // Grab the stored player index (which may be different, we wanna ask the selected player's container)
            PlayerIndex playerIndex = playerIndexBeingConsidered;


            // A null result means a direct retry rather than a selector completion, so
            // EndShowSelector must not be called.
            if (result != null && result.IsCompleted)
            {
                // We are resuming from the storage device selector (or being re-called from that method)
                // End the operation and store the selected device
                GameBase.StorageDevice = StorageDevice.EndShowSelector(result);
            }

            StorageDeviceIsReady_UseItThenPromptPlayer(playerIndex);
        }
        
        /// <summary>
        /// Once the storage device is connected, then you can call this method
        /// to use it and prompt the user.
        /// </summary>
        private static void StorageDeviceIsReady_UseItThenPromptPlayer(PlayerIndex playerIndex)
        {
            // Reset before reading so a missing or unreadable file counts as zero prompts.
            numberOfPromptsAlready = 0;
            // Dequeued before the storage checks, so a failed read still counts as this player's
            // turn and they are not retried on the next call.
            playersToPrompt.Remove(playerIndex);

            // If the user canceled (or we don't have a device for some other reason?), well we're not gonna ask
            if (GameBase.StorageDevice != null && GameBase.StorageDevice.IsConnected)
            {
                try
                {
                    // Open a storage container
                    StorageContainer container = GameBase.HighscoresStorage.GetStorageContainer();
                    string fileName = getFileNameByPlayerIndex(playerIndex);

                    // First, read the number of times the player has been prompted already
                    try
                    {
                        // Will throw an exception if the file isn't found
                        using (FileStream fs = (FileStream)container.OpenFile(fileName, FileMode.Open))
                        {
                            // Use an XmlSerializer to deserialize the data from the stream
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(int));
                            try
                            {
                                numberOfPromptsAlready = (int)xmlSerializer.Deserialize(fs);
                            }
                            catch (System.InvalidOperationException)
                            {
                                // A corrupt or empty file counts as zero prompts; it is not a
                                // container failure to retry below.
                                numberOfPromptsAlready = 0;
                            }
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        // The file doesn't exist, so we are safe to assume they haven't been prompted yet. 
                        numberOfPromptsAlready = 0;
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // Retries after a short sleep through the callback; this recursion ends only
                    // once the container opens without InvalidOperationException.
                    // Wait a quarter of a second and then retry this...
                    Thread.Sleep(250);
                    promptPlayerIfAllowed_callback(null);
                }
            }


            // Now prompt the user (if they've been prompted less than n times already)
            // We do not need the playerIndex for this method because it uses the current player
            if (numberOfPromptsAlready < NUM_PROMPTS_PER_USER)
            {
                // Prompt for a rating!
                // Start by building the body (which includes options if they want to see how many more times they could be prompted)

                string body = "It looks like you've been doing a great job!\n\nIf you like this game, please exit the game and RATE it 5 STARS, then come back for more fun :)\n\nThanks for your time, I really appreciate it!\n- Jordan Avery";
                // Counts prompts left after this one: with 2 allowed and 0 shown it is 1, and the
                // text reads "1 more time".
                int promptsRemaining = (NUM_PROMPTS_PER_USER - numberOfPromptsAlready - 1); // The number of times after this prompt that they can be prompted.
                body += "\n\n\n\n";

                if (promptsRemaining<=0)
                {
                    body += "(this is the LAST TIME this will show up)";
                }
                else
                {
                    body += ("(this may show up to " + (promptsRemaining) + " more time" + (promptsRemaining == 1 ? "" : "s") + ")\n");
                }

                // The body is cut to 255 characters, so the trailing remaining-count note can be
                // cut off.
                int maxBodyLength = 255;
                if (body.Length > maxBodyLength)
                {
                    body = body.Substring(0, maxBodyLength);
                }


                // Display the message
                if (!GuideUtil.IsVisible)
                {
                    // The count is saved right after the box is opened rather than when it is
                    // dismissed, so closing the box without rating still uses up a prompt.
                    GuideUtil.BeginShowMessageBox(
                       playerIndex,
                       "Please rate this game! :)",
                       body,
                       new string[] { "Cool" },
                       0,
                       MessageBoxIcon.Alert,
                       null,
                       null);

                    // NOTE: We don't want them to not get asked at all
                    //       if they happened to cancel out of the rating game!

                    // Save the number of times that the user has been asked so far
                    if (GameBase.HighscoresStorage.PollDeviceContainer())
                    {
                        GameBase.StorageDevice = GameBase.HighscoresStorage.GetStorageDevice();
                        StorageDeviceIsReady_SavePlayerWasPrompted(playerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// This method gets called asynchronously once the storage device selector GUI
        /// has been responded to. Once it returns, the storage device is ready and 
        /// can be used.
        /// </summary>
        private static void savePlayerWasPrompted_callback(IAsyncResult result)
        {
            // Messages sent to the guide frequently cause the game to call its GetStorageDevice function again
            // (basically, we want to stop asking the user to select a Storage Device every second)
            // Grab the stored player index (which may be different, we wanna ask the selected player's container)
            PlayerIndex playerIndex = playerIndexBeingConsidered;


            if (result != null && result.IsCompleted)
            {
                // We are resuming from the storage device selector (or being re-called from that method)
                // End the operation and store the selected device
                GameBase.StorageDevice = StorageDevice.EndShowSelector(result);
            }

            StorageDeviceIsReady_SavePlayerWasPrompted(playerIndex);
        }

        private static void StorageDeviceIsReady_SavePlayerWasPrompted(PlayerIndex playerIndex)
        {
            // If the user canceled out(or we don't have a device for some other reason?), ... oh well.
            if (GameBase.StorageDevice != null && GameBase.StorageDevice.IsConnected)
            {
                try
                {
                    // Open a storage container
                    StorageContainer container = GameBase.HighscoresStorage.GetStorageContainer();
                    string fileName = getFileNameByPlayerIndex(playerIndex);

                    // Open the file, creating it if it doesn't exist
                    try
                    {
                        // CreateFile overwrites the file, so only the latest count is kept.
                        using (FileStream fs = (FileStream)container.CreateFile(fileName))
                        {
                            // Convert the object to XML data and put it in the stream
                            numberOfPromptsAlready++;
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(int));
                            xmlSerializer.Serialize(fs, numberOfPromptsAlready);
                        }
                    }
                    catch (ArgumentException aex)
                    {
                        // If the file name wasn't valid in some way, this can fail in weird ways (the access 
                        // denied one seems helpful). So in some cases, we should try to save the file with 
                        // some other name just to be safe. There's a chance this ArgumentException came from
                        // some other reason, but our best bet is to try saving under another name,
                        Logger.log(LogLevel.WARNING, "Couldn't save the AskForRatingUtil file with the filename we generated... trying a different name...");
                        Logger.log(LogLevel.WARNING, aex.ToString());

                        // Try saving it some other way
                        try
                        {
                            // The fallback name has no version or gamertag, so every player whose
                            // name fails shares this one file.
                            string fallbackFileName = GameBase.Settings.GAME_NAME + "_promptedE_not_signed_in.xml";
                            using (FileStream fs = (FileStream)container.CreateFile(fallbackFileName))
                            {
                                // Convert the object to XML data and put it in the stream
                                numberOfPromptsAlready++;
                                XmlSerializer xmlSerializer = new XmlSerializer(typeof(int));
                                xmlSerializer.Serialize(fs, numberOfPromptsAlready);
                            }
                        }
                        catch (ArgumentException aex2)
                        {
                            Logger.log(LogLevel.ERROR, "Tried to save the number of prompts in AskForRatingUtil, but it failed (even using the fallback filename).");
                            Logger.log(LogLevel.ERROR, aex2.ToString());
                        }
                    }
                }
                catch (System.InvalidOperationException)
                {
                    // The memory device was removed while attempting to open the file
                    // NOTE: This does NOT mean that the memory unit was pulled out while our game was in the middle
                    // of saving to the file it already had open. That would cause some really weird behavior 
                    // I imagine.
                    MotiveUtil.MessageBox_MemoryUnitYanked();
                }
            }
        }

        /// <summary>
        /// Builds the per-player file name; a signed-in name includes the game version with dots as
        /// underscores, so a new version starts every player's count over.
        /// </summary>
        private static String getFileNameByPlayerIndex(PlayerIndex playerIndex)
        {
            string NOT_SIGNED_IN = "not_signed_in";
            string gamerTag = NOT_SIGNED_IN;

            // Figure out which gamertag is on that controller
            {
                SignedInGamerCollection collection = Gamer.SignedInGamers;
                foreach (SignedInGamer signedInGamer in collection)
                {
                    // When several signed-in gamers match, the last one wins.
                    if (signedInGamer.PlayerIndex == playerIndex)
                    {
                        gamerTag = signedInGamer.Gamertag;
                    }
                }
            }


            string fileName;
            if (gamerTag.Equals(NOT_SIGNED_IN))
            {
                // Players who are not signed in share one file without a version in its name, so
                // the count is shared across versions.
                fileName = GameBase.Settings.GAME_NAME + "_" + PROMPTED_FILE_SUFFIX + "_" + NOT_SIGNED_IN + ".xml";
            }
            else
            {
                // Strip disallowed characters out of the gamertag to use it in our file name
                foreach (char c in Path.GetInvalidPathChars())
                {
                    // Invalid path characters become underscores; file-name-only characters such
                    // as ':' or '*' are not in that list.
                    gamerTag = gamerTag.Replace(c, '_');
                }
                string version = GameBase.Settings.VERSION.Replace('.', '_');
                fileName = GameBase.Settings.GAME_NAME + "_" + version + "_" + PROMPTED_FILE_SUFFIX + "_" + gamerTag + ".xml";
                foreach (char c in Path.GetInvalidPathChars())
                {
                    fileName = fileName.Replace(c, '_');
                }
            }
            return fileName;
        }
    }
}
