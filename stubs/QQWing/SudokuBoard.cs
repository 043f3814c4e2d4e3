// Stand-in for QQWing's SudokuBoard (generator and solver: backtracking over bit masks)
using System;
using System.Numerics;

namespace QQWing
{
    public class SudokuBoard
    {
        public enum DIFFICULTY { FLASH, EASY, NORMAL, HARD, EXPERT, UNKNOWN }

        public const int GRID_SIZE = 3;
        public const int SEC_SIZE = 9;
        public const int ROW_LENGTH = 9;
        public const int COL_HEIGHT = 9;
        public const int BOARD_SIZE = 81;

        public int[] puzzle = new int[BOARD_SIZE];
        public int[] solution = new int[BOARD_SIZE];

        readonly Random random = new Random();

        // Search state: the grid and the digits used per row, column and box (bit d = digit d).
        readonly int[] grid = new int[BOARD_SIZE];
        readonly int[] rows = new int[9], cols = new int[9], boxes = new int[9];
        readonly int[] first = new int[BOARD_SIZE];
        int found, limit;
        bool shuffle;

        // This solver does not rate puzzles, so it records no steps.
        public void SetRecordHistory(bool record)
        {
        }

        public int GetGivenCount()
        {
            int count = 0;
            foreach (int v in puzzle)
                if (v != 0) count++;
            return count;
        }

        /// <summary>
        /// Fills a random grid, then empties its cells in random order, keeping each removal only
        /// while the puzzle still has exactly one solution.
        /// </summary>
        public bool GeneratePuzzle()
        {
            int[] board = new int[BOARD_SIZE];
            Count(board, 1, true);
            Array.Copy(first, board, BOARD_SIZE);

            int[] order = new int[BOARD_SIZE];
            for (int i = 0; i < BOARD_SIZE; i++) order[i] = i;
            random.Shuffle(order);

            foreach (int cell in order)
            {
                int v = board[cell];
                board[cell] = 0;
                if (Count(board, 2, false) != 1)
                    board[cell] = v;
            }
            Array.Copy(board, puzzle, BOARD_SIZE);
            return true;
        }

        public bool Solve()
        {
            if (Count(puzzle, 1, false) == 0)
                return false;
            Array.Copy(first, solution, BOARD_SIZE);
            return true;
        }

        // Number of solutions of board, stopping at max; the first one found is left in `first`.
        int Count(int[] board, int max, bool randomOrder)
        {
            Array.Clear(rows); Array.Clear(cols); Array.Clear(boxes);
            for (int i = 0; i < BOARD_SIZE; i++)
            {
                int v = board[i];
                grid[i] = v;
                if (v == 0) continue;
                if (v < 0 || v > 9 || ((rows[i / 9] | cols[i % 9] | boxes[Box(i)]) & (1 << v)) != 0)
                    return 0;
                Set(i, v);
            }
            found = 0;
            limit = max;
            shuffle = randomOrder;
            Search();
            return found;
        }

        static int Box(int i)
        {
            return i / 27 * 3 + i % 9 / 3;
        }

        void Set(int i, int v)
        {
            int bit = 1 << v;
            rows[i / 9] ^= bit; cols[i % 9] ^= bit; boxes[Box(i)] ^= bit;
        }

        void Search()
        {
            // The empty cell with the fewest candidates is tried first.
            int best = -1, bestMask = 0, bestCount = 10;
            for (int i = 0; i < BOARD_SIZE && bestCount > 1; i++)
            {
                if (grid[i] != 0) continue;
                int mask = ~(rows[i / 9] | cols[i % 9] | boxes[Box(i)]) & 0x3FE;
                int n = BitOperations.PopCount((uint)mask);
                if (n == 0) return;
                if (n < bestCount) { best = i; bestMask = mask; bestCount = n; }
            }
            if (best < 0)
            {
                if (found++ == 0) Array.Copy(grid, first, BOARD_SIZE);
                return;
            }

            int[] digits = new int[bestCount];
            for (int d = 1, k = 0; d <= 9; d++)
                if ((bestMask & (1 << d)) != 0) digits[k++] = d;
            if (shuffle) random.Shuffle(digits);

            foreach (int d in digits)
            {
                grid[best] = d;
                Set(best, d);
                Search();
                Set(best, d);
                grid[best] = 0;
                if (found >= limit) return;
            }
        }
    }
}
