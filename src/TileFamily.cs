/*
 * For one cell index of the Sudoku grid in row-major order, computes the indices of its row,
 * column and box (cube). GetFamily merges the three groups into one list without duplicates.
 * GetCompleteTiles merges only the groups whose cells are all non-zero in the given puzzle array.
 */
using System.Collections.Generic;

public class TileFamily {
	public int[] row = new int[Sudoku.RowLength];
	public int[] col = new int[Sudoku.ColHeight];
	public int[] cube = new int[Sudoku.RowLength];

	public TileFamily(int tileIndex) {
		int _x = tileIndex % Sudoku.RowLength;
		int _y = tileIndex / Sudoku.RowLength;
		// Top-left index of the box; in a 9x9 grid with GridSize 3, tile 40 (x 4, y 4) gives 3 +
		// 27 = 30.
		int _cube = (_x / Sudoku.GridSize * Sudoku.GridSize) + ((_y / Sudoku.GridSize) * Sudoku.GridSize * Sudoku.RowLength);
		for (int i = 0; i < Sudoku.RowLength; i++) {
			row[i] = _y * Sudoku.RowLength + i;
			col[i] = _x + i * Sudoku.RowLength;
			// Walks the box row by row; i of 4 gives 30 + 9 + 1 = 40.
			cube[i] = _cube + (i / Sudoku.GridSize) * Sudoku.RowLength + (i % Sudoku.GridSize);
		}
	}

    bool IsCompleteRow(int[] puzzle)
    {
        for (int i = 0; i < row.Length; i++) 
        {
            // A cell holding 0 makes the group incomplete.
            if (puzzle[row[i]] == 0)
                return false;
        }

        return true;
    }

    bool IsCompleteCol(int[] puzzle)
    {
        for (int i = 0; i < col.Length; i++) 
        {
            if (puzzle[col[i]] == 0)
                return false;
        }

        return true;
    }

    bool IsCompleteCube(int[] puzzle)
    {
        for (int i = 0; i < cube.Length; i++) 
        {
            if (puzzle[cube[i]] == 0)
                return false;
        }

        return true;
    }

	public List<int> GetFamily() 
	{
		List<int> list = new List<int>();

		AddUniqueItemToList(ref list, ref row);
		AddUniqueItemToList(ref list, ref col);
		AddUniqueItemToList(ref list, ref cube);

		return list;
	}

    public List<int> GetCompleteTiles(int[] puzzle)
    {
        List<int> list = new List<int>();

        if (IsCompleteRow(puzzle))
            AddUniqueItemToList(ref list, ref row);

        if (IsCompleteCol(puzzle))
            AddUniqueItemToList(ref list, ref col);

        if (IsCompleteCube(puzzle))
            AddUniqueItemToList(ref list, ref cube);

        return list;
    }

	/// <summary>
	/// The first occurrence keeps its place and later duplicates are skipped, so in a 9x9 grid
	/// GetFamily returns 21 indices, including the tile itself.
	/// </summary>
	void AddUniqueItemToList(ref List<int> list, ref int[] data)
	{
		for (int i = 0; i < data.Length; i++) 
		{
			if (list.Contains(data[i]))
				continue;

			list.Add(data[i]);
		}
	}
}
