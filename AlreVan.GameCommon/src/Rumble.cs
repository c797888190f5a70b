using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Helper class to assist in the controller rumblings that typify the Superfrog games.
    /// </summary>
    public class Rumble
    {
        private const float DEFAULT_LEFT_MOTOR_SPEED = 0.5f;
        private const float DEFAULT_RIGHT_MOTOR_SPEED = 0.5f;
        private const float MOTOR_OFF = 0f;

        /// <summary>
        /// A mapping from the LogicalGamerIndex to the point in time
        /// that the controller at that index is expected to stop vibrating,
        /// represented by the double.
        /// </summary>
        Dictionary<int, double> rumbleExpirations = new Dictionary<int, double>();

        /// <summary>
        /// The only reason this class exists is to track the state of 4 GamePads based on the time.
        /// </summary>
        public Rumble() { }

        /// <summary>
        /// Call this when you up and quit, and it will turn off all the controllers and stop vibrating.
        /// </summary>
        public void StopAll()
        {
            // The keys are copied first, because removing entries while enumerating the dictionary
            // itself would throw.
            ICollection<int> intKeys = new List<int>(rumbleExpirations.Keys);
            
            // Keys are ints holding LogicalGamerIndex values, cast back here.
            foreach (LogicalGamerIndex logicalGamerIndex in intKeys)
            {
                GamePad.SetVibration(LogicalGamer.GetPlayerIndex(logicalGamerIndex), MOTOR_OFF, MOTOR_OFF);
                rumbleExpirations.Remove((int)logicalGamerIndex);
            }
        }

        /// <summary>
        /// Call this in the Update method of your Game or Screen to update the timing of how long things should vibrate.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Expired entries are gathered first and removed after the loop, because the
            // dictionary cannot change while it is being enumerated.
            BList<LogicalGamerIndex> expiredControllers = Factory<BList<LogicalGamerIndex>>.Create(rumbleExpirations.Count);
            
            foreach (int key in rumbleExpirations.Keys) // looping to find the controllers that are done vibrating.
            {
                LogicalGamerIndex logicalGamerIndex = (LogicalGamerIndex)key;
                double expirationGameTime = rumbleExpirations[(int)logicalGamerIndex];
                // Times are in seconds of total game time; a controller stops on the first update
                // after its expiry.
                if (expirationGameTime < gameTime.TotalGameTime.TotalSeconds)
                {
                    GamePad.SetVibration(LogicalGamer.GetPlayerIndex(logicalGamerIndex), MOTOR_OFF, MOTOR_OFF);
                    expiredControllers.Add(logicalGamerIndex);
                }
            }

            // remove all the expirations for the controllers we just shut off.
            foreach (LogicalGamerIndex logicalGamerIndex in expiredControllers)
            {
                rumbleExpirations.Remove((int)logicalGamerIndex);
            }

            // The pooled list goes back when done.
            expiredControllers.Dispose();
        }

        /// <summary>
        /// Call this to cause the controller at the specified index to rumble for a certain duration.
        /// </summary>
        /// <param name="currentGameTime">the current TotalGameTime for the Game.  Gets added to "duration" to determine when to shut down the vibration for this controller.</param>
        /// <param name="logicalGamerIndex">The index of the controller to vibrate</param>
        /// <param name="duration">The amount of time in seconds (game time) that this controller should vibrate.</param>
        public void StartRumble(GameTime currentGameTime, LogicalGamerIndex logicalGamerIndex, double duration)
        {
            StartRumble(currentGameTime, logicalGamerIndex, duration, DEFAULT_LEFT_MOTOR_SPEED, DEFAULT_RIGHT_MOTOR_SPEED);
        }


        /// <summary>
        /// Call this to cause the controller at the specified index to rumble for a certain duration, with specific left and right motor speeds.
        /// </summary>
        /// <param name="currentGameTime">the current TotalGameTime for the Game.  Gets added to "duration" to determine when to shut down the vibration for this controller.</param>
        /// <param name="logicalGamerIndex">The index of the controller to vibrate</param>
        /// <param name="duration">The amount of time in seconds (game time) that this controller should vibrate.</param>
        /// <param name="leftMotorSpeed">A number between 0.0 and 1.0 that indicates how fast the left motors should rotate</param>
        /// <param name="rightMotorSpeed">A number between 0.0 and 1.0 that indicates how fast the right motors should rotate</param>
        public void StartRumble(GameTime currentGameTime, LogicalGamerIndex logicalGamerIndex, double duration, float leftMotorSpeed, float rightMotorSpeed)
        {
            // A new rumble replaces the old one, resetting both the expiry and the motor speeds.
            if (rumbleExpirations.ContainsKey((int)logicalGamerIndex))
            {
                rumbleExpirations.Remove((int)logicalGamerIndex);
            }
            // Expiry equals the current time plus duration, e.g. 12.0 s + 0.5 gives 12.5 s.
            rumbleExpirations.Add((int)logicalGamerIndex, currentGameTime.TotalGameTime.TotalSeconds + duration);
            GamePad.SetVibration(LogicalGamer.GetPlayerIndex(logicalGamerIndex), leftMotorSpeed, rightMotorSpeed);
        }
    }
}
