using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// PlayerData is a settings object used in menu screens for a player. The settings
    /// will be added to a game's settings object.
    /// </summary>
    /// <typeparam name="TPlayerData"></typeparam>
    /// <typeparam name="TPlayerArmyType"></typeparam>
    public abstract class PlayerData<TPlayerData, TPlayerArmyType> : IPlayerData, IFactoryCreatable<TPlayerData>, IDisposable
        where TPlayerData : IFactoryCreatable<TPlayerData>, new()
        where TPlayerArmyType : PlayerArmyType
    {
        // Occurs when the player's turn status has changed.
        public event EventHandler<TurnModeChangedEventArgs> TurnModeChanged;

        public event EventHandler<IsDeterminingMovedChangedEventArgs> IsDeterminingMoveChanged;

        /// <summary>
        /// Occurs after the player's army type has changed.
        /// </summary>
        public event EventHandler<ArmyChangedEventArgs<TPlayerArmyType>> ArmyChanged;

        public event EventHandler<PercentChangedEventArgs> PercentChanged;

        /// <summary>
        /// Represents the player's turn mode.
        /// </summary>
        private TurnMode _turnMode;
        /// <summary>
        /// Gets or sets the player's turn mode.
        /// </summary>
        public TurnMode TurnMode
        {
            get { return _turnMode; }
            set
            {
                if (value != _turnMode)
                {
                    // Event arguments are built only when there are subscribers, and they carry
                    // the old and new modes.
                    TurnModeChangedEventArgs changedArgs = null;

                    if (TurnModeChanged != null)
                    {
                        changedArgs = new TurnModeChangedEventArgs(_turnMode, value);
                    }

                    // The new mode is stored before TurnModeChanged is raised, so handlers reading
                    // TurnMode see the new value.
                    _turnMode = value;

                    if (changedArgs != null)
                    {
                        TurnModeChanged(this, changedArgs);
                    }

                }
            }
        }

        /// <summary>
        /// Gets or sets the player's logical gamer index. The logical gamer
        /// index can be equal to or greater than zero, or null. Both gamer
        /// indexes are required to play a game.
        /// </summary>
        public Nullable<LogicalGamerIndex> LogicalGamerIndex { get; set; }

        /// <summary>
        /// This sets the army type without raising ArmyChanged.
        /// </summary>
        public void CopyPlayerArmyType(TPlayerArmyType armyTypeToCopy)
        {
            _playerArmyType = armyTypeToCopy;
        }

        PlayerArmyType IPlayerData.PlayerArmyType
        {
            get
            {
                return this.PlayerArmyType;
            }
            set
            {
                // Assigning an army of another PlayerArmyType subclass through the interface
                // throws InvalidCastException.
                this.PlayerArmyType = (TPlayerArmyType)value;
            }
        }

        private TPlayerArmyType _playerArmyType;
        public TPlayerArmyType PlayerArmyType
        {
            get { return _playerArmyType; }
            set
            {
                // ArmyChanged is raised only when the != check sees a different value, and it runs
                // after the field is updated.
                if (_playerArmyType != value)
                {
                    _playerArmyType = value;
                    if (ArmyChanged != null)
                    {
                        ArmyChanged(this, new ArmyChangedEventArgs<TPlayerArmyType>(_playerArmyType));
                    }
                }
            }
        }

        public virtual bool IsMyTurn
        {
            get { return this.TurnMode != null && this.TurnMode != GameCommon.TurnMode.Inactive; }
            // True maps to Active and false maps to Inactive. Any mode other than Inactive counts
            // as the player's turn.
            set { this.TurnMode = value ? global::AlreVan.GameCommon.TurnMode.Active : global::AlreVan.GameCommon.TurnMode.Inactive; }
        }

        private bool _isDeterminingMove;
        public bool IsDeterminingMove
        {
            get { return _isDeterminingMove; }
            set
            {
                if (_isDeterminingMove != value)
                {
                    _isDeterminingMove = value;

                    if (IsDeterminingMoveChanged != null)
                    {
                        // Handlers receive the new value, which is already stored.
                        IsDeterminingMoveChanged(this, new IsDeterminingMovedChangedEventArgs(IsDeterminingMove));
                    }
                }
            }
        }

        private int _percent;
        public int Percent
        {
            get { return _percent; }
            set
            {
                if (value != _percent)
                {
                    // PercentChanged is raised before _percent is updated, so handlers reading
                    // Percent still get the old value. The new value is in the event arguments.
                    if (PercentChanged != null)
                    {
                        PercentChanged(this,
                            new PercentChangedEventArgs(_percent, value));
                    }
                    _percent = value;
                }
            }
        }

        public string GamerTag { get; set;}
        public string DisplayName { get; set; }
        public Texture2D GamerPicture { get; set; }


        #region Unnecessary Object Factory Methods

        /// <summary>
        /// These overloads exist only to satisfy IFactoryCreatable and always throw.
        /// </summary>
        public void Initialize(bool Setting)
        {
            throw new NotSupportedException();
        }

        public void Initialize(int Capacity)
        {
            throw new NotSupportedException();
        }

        public void Initialize(object A)
        {
            throw new NotSupportedException();
        }

        public void Initialize(object A, object B)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region One-time use methods

        // I don't see the reason for these methods in Object Factory. I would have
        // expected them to return a new instance from the factory, but the Factory
        // implementations always called the Initialize() method right after. So, why
        // create a new Object from the same class? Just reinitialize that class on itself
        // to save memory.

        /// <summary>
        /// Disposes the object. Don't call this method if you want to pull
        /// an object out of <see cref="Factory"/>. I'm not sure why they put
        /// it in the interface. This <i>was</i> in the object factory interface,
        /// and I decided to move it to this class so that users don't call this
        /// method accidentally.
        /// </summary>
        public abstract void Dispose();


        /// <summary>
        /// Initializes the object. I'm not sure why Object Factory requires this
        /// method in its interface. Don't use this. This <i>was</i> in the object
        /// factory interface, and I decided to move it to this  class so that users
        /// don't call this method accidentally.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Copies the contents of the instance to the destination. I put this method
        /// on here because it was the only one of its class in the object factory
        /// interface. This <i>was</i> in the object factory interface, and I decided
        /// to move it to this  class so that users don't call this method accidentally.
        /// </summary>
        /// <param name="Dest"></param>
        public abstract void CopyTo(TPlayerData Dest);

        #endregion
    }
}
