using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon.AI
{
    /// <summary>
    /// One position in the minimax search: a deep copy of the board and of every player's data, in
    /// game order. The player whose TurnMode is not Inactive is the one to move.
    /// </summary>
    public abstract class GameTreeNode<GTN, T, TBoard, TBGPlayerData> : IFactoryCreatable<GTN>, IDisposable
        where GTN : GameTreeNode<GTN, T, TBoard, TBGPlayerData>, new()
        where T : PlayerArmyType
        where TBoard : IBoard, IBoard<TBoard>, IFactoryCreatable<TBoard>, new()
        where TBGPlayerData : BoardGamePlayerData<TBGPlayerData, T>, IFactoryCreatable<TBGPlayerData>, new()
    {
        private BList<TBGPlayerData> _playerDatas = new BList<TBGPlayerData>();

        public TBoard Board { get; private set; }

        public IReadOnlyList<TBGPlayerData> PlayerDatas { get { return _playerDatas; } }

        /// <summary>
        /// A is the live board, B the player datas in game order; both are deep-copied.
        /// </summary>
        public virtual void Initialize(object A, object B)
        {
            Board = ((TBoard)A).Copy();
            _playerDatas.Clear();
            foreach (TBGPlayerData playerData in (IEnumerable<TBGPlayerData>)B)
            {
                _playerDatas.Add(Factory<TBGPlayerData>.Copy(playerData));
            }
        }

        public virtual void CopyTo(GTN Dest)
        {
            GameTreeNode<GTN, T, TBoard, TBGPlayerData> dest = Dest;
            dest.Board = Board.Copy();
            dest._playerDatas.Clear();
            for (int i = 0; i < _playerDatas.Count; i++)
            {
                dest._playerDatas.Add(Factory<TBGPlayerData>.Copy(_playerDatas[i]));
            }
        }

        public GTN Copy()
        {
            return Factory<GTN>.Copy((GTN)this);
        }

        /// <summary>
        /// Returns the first player whose turn it is, or null when it is nobody's turn.
        /// </summary>
        public TBGPlayerData GetActivePlayer()
        {
            for (int i = 0; i < _playerDatas.Count; i++)
            {
                if (_playerDatas[i].IsMyTurn)
                    return _playerDatas[i];
            }
            return null;
        }

        /// <summary>
        /// Ends the active player's turn and gives it to the next player in game order.
        /// </summary>
        public virtual void SwitchActivePlayer()
        {
            for (int i = 0; i < _playerDatas.Count; i++)
            {
                if (_playerDatas[i].IsMyTurn)
                {
                    _playerDatas[i].IsMyTurn = false;
                    _playerDatas[(i + 1) % _playerDatas.Count].IsMyTurn = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Disposes the copied board and player datas, then returns this node to the factory pool.
        /// </summary>
        public void Dispose()
        {
            if (Board != null)
                Board.Dispose();
            Board = default(TBoard);
            for (int i = 0; i < _playerDatas.Count; i++)
            {
                _playerDatas[i].Dispose();
            }
            _playerDatas.Clear();
            Factory<GTN>.Release((GTN)this);
        }

        #region Unused Object Factory Methods

        public void Initialize()
        {
            throw new NotSupportedException();
        }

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

        #endregion
    }
}
