/*
 * Records Win, Loss or Tie for each army and turns them into a game-over sound and a summary line.
 * Every player's army must be recorded before PlayGameOverSound, since the dictionary indexer
 * throws for a missing key.
 */
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
    public class ZeroSumGameOutcome : GameOutcome
    {
        public enum Result { Win, Loss, Tie }
        
        public Dictionary<PlayerArmyType, Result> ResultsByArmy { get; private set; }
        public ZeroSumGameOutcome()
        {
            ResultsByArmy = new Dictionary<PlayerArmyType, Result>();
        }
        public void RecordResult(PlayerArmyType army, Result result)
        {
            // Recording an army again overwrites its earlier result.
            ResultsByArmy[army] = result;
        }

        public override void PlayGameOverSound(List<IPlayer> players)
        {
            if (WinnerWasLocalHuman(players))
            {
                Sound.PlayDirect(HiveSound.Win);
            }
            else if (players.Count > 0 && ResultsByArmy[players[0].Data.PlayerArmyType] == Result.Tie)
            {
                Sound.PlayDirect(HiveSound.Tie);
            }
            else
            {
                Sound.PlayDirect(HiveSound.Loss);
            }
        }
        public override string GetOutcomeString()
        {
            string winnerStr = "Game Over";
            if (ResultsByArmy.Count > 0)
            {
                // Any Tie wins over recorded wins; recorded results with no Win leave "Game Over".
                if (ResultsByArmy.ContainsValue(Result.Tie))
                {
                    winnerStr = "It's a Draw!";
                }
                else
                {
                    foreach (var playerArmyType in ResultsByArmy.Keys)
                    {
                        // The first winning army in key enumeration order is named.
                        if (ResultsByArmy[playerArmyType] == Result.Win)
                        {
                            winnerStr = playerArmyType.ArmyTypeName + " wins!";
                            break;
                        }
                    }
                }
            }
            return winnerStr;
        }

        private bool WinnerWasLocalHuman(List<IPlayer> players)
        {
            bool winnerWasLocalHuman = false;
            foreach (IPlayer player in players)
            {
                // Only a local human on a winning army counts.
                if (ResultsByArmy[player.Data.PlayerArmyType] == Result.Win && player.IsLocalHuman)
                {
                    winnerWasLocalHuman = true;
                    break;
                }
            }
            return winnerWasLocalHuman;
        }
    }
}
