/*
 * Defines the base type for board game pieces and a small class for movement restrictions. A piece
 * is typed by its own subclass and by its army, board, space and coordinate types. The explicit
 * IGamePiece members accept untyped boards, spaces, coordinates and players, check or cast them to
 * those types, and forward to the typed members that subclasses implement. Pieces are copied and
 * released through Factory<TGamePiece>, and Initialize(object) gives a piece its owner.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using AlreVan.GameCommon;

    // -------------------------------------------------------------------------
    public class MovementRestriction
    {
        // ---------------------------------------------------------------------
        public int Value { get; private set; }

        // ---------------------------------------------------------------------
        protected MovementRestriction(int Value)
        {
            // The constructor is protected, so new restriction values can come only from this
            // class or its subclasses. None, with Value 0, is the only value defined here.
            this.Value = Value;
        } // end protected MovementRestriction(int Value)

        // ---------------------------------------------------------------------
        public static readonly MovementRestriction None = new MovementRestriction(0);
        
    } // end public class MovementRestriction

	/// <summary>
	/// The self-referencing TGamePiece parameter lets Copy, CopyTo and the Factory calls work with
	/// the concrete piece type instead of the base.
	/// </summary>
	public abstract class GamePiece<TGamePiece, TPlayerArmyType, TBoardType, TSpaceType, TBoardCoord> : IGamePiece, IFactoryCreatable<TGamePiece>, IDisposable
		where TGamePiece : GamePiece<TGamePiece, TPlayerArmyType, TBoardType, TSpaceType, TBoardCoord>, IFactoryCreatable<TGamePiece>, IGamePiece, new()
		where TPlayerArmyType : PlayerArmyType
		where TBoardType : IBoard
        where TSpaceType : IBoardSpace<TBoardCoord, TSpaceType>
        where TBoardCoord : IBoardCoord
	{
		// ---------------------------------------------------------------------
		private static int nextId;

		// ---------------------------------------------------------------------
        PlayerArmyType IGamePiece.Owner { get { return this.Owner; } }
		public TPlayerArmyType Owner { get; set; }
		public int ID { get; private set; }
        IBoardSpace IGamePiece.Space
        {
            get { return this.Space; }
            // A space of another type is ignored silently, leaving Space unchanged.
            set { if (value is TSpaceType) Space = (TSpaceType)value; }
        }
        public TSpaceType Space { get; set; }
		public int Orientation { get; set; }
		
		// ---------------------------------------------------------------------
		[Obsolete]
        public GamePiece()
		{
			// A static field in a generic class is separate for each closed generic type. IDs
			// therefore start at 0 per piece type and rise by one for each piece constructed, and
			// they are unique only within that type.
			ID = nextId++;
			Orientation = 0;
		} // end constructor

		// ---------------------------------------------------------------------
        public void Initialize()
        {
            // Of the Initialize overloads, only Initialize(object) does any work; this one and the
            // others throw.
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
        
        public virtual void Initialize(object A)
        {
            // An argument that is not the army type is ignored, so the piece keeps its current
            // owner.
            if (A is TPlayerArmyType)
                SetOwner((TPlayerArmyType)A);
        }
        
        public void Initialize(object A, object B)
        {
            throw new NotSupportedException();
        }
        
        public TGamePiece Copy()
        {
            return Factory<TGamePiece>.Copy((TGamePiece)this);
        }
        
        public virtual void CopyTo(TGamePiece Dest)
        {
            // The base copies only the owner. ID, Space and Orientation are not carried over here,
            // so any subclass state has to be copied by an override.
            Dest.SetOwner(this.Owner);
        }
        
        public void Dispose()
        {
            // Returns this piece to Factory<TGamePiece> through Release.
            Factory<TGamePiece>.Release((TGamePiece)this);
        }

        IGamePiece IGamePiece.Copy()
        {
            return Copy();
        }
        void IGamePiece.SetOwner(PlayerArmyType Owner)
        {   
            // The cast throws InvalidCastException for an owner of another army type; a null owner
            // is assigned as it is.
            this.Owner = (TPlayerArmyType)Owner;
        }
        // ---------------------------------------------------------------------
        public void SetOwner(TPlayerArmyType owner)
        {   
			this.Owner = owner;
		}
		// ---------------------------------------------------------------------
		public virtual void writeXml(XmlWriter writer)
		{
			writer.WriteStartElement( "GamePiece" );
			{
				writer.WriteStartElement( "owner" );
				{
					// The output is <GamePiece><owner>text</owner></GamePiece>, where the text is
					// the owner converted with Convert.ToString.
					writer.WriteValue( Convert.ToString( this.Owner ) );
				}
				writer.WriteEndElement(); // end node owner
			}
			writer.WriteEndElement(); // end node GamePiece
		} // end writeXml(XmlWriter writer)
        
        IReadOnlyList<IBoardCoord> IGamePiece.GetValidMoves(IBoard Board, IBoardSpace Space, PlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
        {
            // The result list comes from the factory. If the board or space is of another type,
            // the list is returned with no moves added and restriction stays None.
            BList<IBoardCoord> moves = Factory<BList<IBoardCoord>>.Create(100);
            restriction = MovementRestriction.None;
            if (Board is TBoardType && Space is TSpaceType)
            {
                // The player is cast without a check, so a player of another army type throws
                // InvalidCastException here. The typed moves are then copied one by one into the
                // untyped list.
                var typedMoves = GetValidMoves((TBoardType)Board, (TSpaceType)Space, (TPlayerArmyType)playerWhoseTurnItIs, out restriction);
                for (int i = 0; i < typedMoves.Count; i++)
                    moves.Add(typedMoves[i]);
            }
            return moves;
        }
        
        bool IGamePiece.IsValidMove(IBoard Board, IBoardSpace Space, IBoardCoord Destination, PlayerArmyType playerWhoseTurnItIs)
        {
            var valid = false;
            // A board, space or destination of the wrong type makes the move invalid without
            // calling the typed check.
            if (Board is TBoardType && Space is TSpaceType && Destination is TBoardCoord)
            {
                valid = IsValidMove((TBoardType)Board, (TSpaceType)Space, (TBoardCoord)Destination, (TPlayerArmyType)playerWhoseTurnItIs);
            }
            return valid;
        }
        
        public abstract void GetPathForMove(TBoardType board, TBoardCoord sourceCoords, TBoardCoord destCoords, 
											BList<TBoardCoord> path, TPlayerArmyType playerWhoseTurnItIs );

        public abstract IReadOnlyList<TBoardCoord> GetValidMoves(TBoardType board, TSpaceType mySpace, TPlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction);
        
        public virtual bool IsValidMove(TBoardType board, TSpaceType mySpace, TBoardCoord destination, TPlayerArmyType playerWhoseTurnItIs)
        {
            // The base accepts every destination; subclasses override this method to restrict
            // moves.
            return true;
        }
	} // end public abstract class GamePiece
} // end namespace AlreVan.BoardGames.BoardGameCommon
