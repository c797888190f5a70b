/*
 * Collects every occupied hex space that can be reached from a starting space by stepping between
 * occupied neighbors, optionally treating one coordinate as absent. GetAllCoordsConnected seeds
 * the search from the start's neighbors, then TraverseFrom recurses, with each step examining only
 * the three neighbors that UntouchedCoordsFromDirection picks relative to the direction it arrived
 * from. The caller's result list is both the output and the visited set, so a coordinate already
 * in it is not expanded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive
{
    public class HiveBoardTraverser
    {
        /// <summary>
        /// The start is used only if it is on the board, occupied and not the ignored coordinate;
        /// otherwise the result list is left unchanged.
        /// </summary>
        public static void GetAllCoordsConnected(HiveBoard hiveBoard, BoardCoord2D startingCoords, BoardCoord2D coordsToIgnore, BList<BoardCoord2D> coordsInHiveResult)
        {
            if (hiveBoard.SpaceExists(startingCoords) && !hiveBoard.GetSpace(startingCoords).IsEmpty())
            {
                if ((coordsToIgnore == null) || (coordsToIgnore != startingCoords))
                {
                    coordsInHiveResult.Add(startingCoords);

                    // A temporary space is created only to read AdjacentCoords, and it is disposed
                    // at the end of this block.
                    HiveSpace startingCoordsSpace = Factory<HiveSpace>.Create(startingCoords);

                    for (int i = 0; i < startingCoordsSpace.AdjacentCoords.Count; i++)
                    {
                        BoardCoord2D coord = startingCoordsSpace.AdjacentCoords[i];

                        if (hiveBoard.SpaceExists(coord) && !hiveBoard.GetSpace(coord).IsEmpty())
                        {
                            // The Contains check keeps each neighbor in the list once and stops
                            // the recursion from looping around rings of pieces; it is a linear
                            // scan, so cost grows with the square of the hive size.
                            if (((coordsToIgnore == null) || (coordsToIgnore != coord)) && !coordsInHiveResult.Contains(coord))
                            {
                                coordsInHiveResult.Add(coord);

                                // The direction points from the neighbor back to the start, which
                                // TraverseFrom treats as the side it came from.
                                HexDirection direction = HexSpace.DirectionToGetFromAToB(coord, startingCoords);
                                TraverseFrom(hiveBoard, coordsInHiveResult, coord, direction, coordsToIgnore);
                            }

                        }

                    }

                    startingCoordsSpace.Dispose();
                }
           }
        }
        
        /// <summary>
        /// Recursion depth grows with the length of the chain of pieces visited, one call per newly
        /// added coordinate.
        /// </summary>
        private static void TraverseFrom(HiveBoard hiveBoard, BList<BoardCoord2D> coordsInHive, BoardCoord2D coordsToProcess, HexDirection cameFrom, BoardCoord2D coordsToIgnore)
        {
            // The capacity of 3 matches the three coordinates added by
            // UntouchedCoordsFromDirection. The list is disposed at the end.
            BList<BoardCoord2D> untouchedSharedNeighbors = Factory<BList<BoardCoord2D>>.Create(3);
            UntouchedCoordsFromDirection(coordsToProcess, cameFrom, untouchedSharedNeighbors);

            foreach (BoardCoord2D coord in untouchedSharedNeighbors)
            {
                // The ignored coordinate is treated like an empty space, so pieces beyond it are
                // found only if another occupied path reaches them.
                if ((coordsToIgnore == null) || (coordsToIgnore != coord))
                {
                    if (hiveBoard.SpaceExists(coord) && !hiveBoard.GetSpace(coord).IsEmpty() && !coordsInHive.Contains(coord))
                    {
                        coordsInHive.Add(coord);

                        HexDirection direction = HexSpace.DirectionToGetFromAToB(coord, coordsToProcess);
                        TraverseFrom(hiveBoard, coordsInHive, coord, direction, coordsToIgnore);
                    }
                }
            }

            untouchedSharedNeighbors.Dispose();
        }


        /// <summary>
        /// Appends the neighbors at cameFrom+2, +3 and +4 wrapped modulo 6, skipping the arrival
        /// direction and the two beside it; for example, cameFrom index 5 gives Mod(7,6)=1, then 2
        /// and 3. Entries are appended without clearing the list.
        /// </summary>
        public static void UntouchedCoordsFromDirection(BoardCoord2D coords, HexDirection cameFrom, BList<BoardCoord2D> untouchedCoords)
        {
            HexDirection[] directions = HexSpace.GetAllSurroundingDirections();

            untouchedCoords.Add(HexSpace.CoordsInDirection(coords, directions[MathExtensions.Mod((int)cameFrom + 2, 6)]));
            untouchedCoords.Add(HexSpace.CoordsInDirection(coords, directions[MathExtensions.Mod((int)cameFrom + 3, 6)]));
            untouchedCoords.Add(HexSpace.CoordsInDirection(coords, directions[MathExtensions.Mod((int)cameFrom + 4, 6)]));
        }

        /// <summary>
        /// Returns the two neighbors on either side of neighborDirection, at index +1 and -1; for
        /// direction 0 the -1 relies on MathExtensions.Mod to wrap into range. A new list is
        /// allocated on each call.
        /// </summary>
        public static List<IBoardCoord> SharedNeighborCoordsWithDirection(BoardCoord2D coords, HexDirection neighborDirection)
        {
            List<IBoardCoord> sharedNeighbors = new List<IBoardCoord>(2);
            HexDirection[] directions = HexSpace.GetAllSurroundingDirections();
            
            sharedNeighbors.Add(HexSpace.CoordsInDirection(coords, directions[MathExtensions.Mod((int)neighborDirection + 1, 6)]));
            sharedNeighbors.Add(HexSpace.CoordsInDirection(coords, directions[MathExtensions.Mod((int)neighborDirection - 1, 6)]));

            return sharedNeighbors;
        }

    }
}
