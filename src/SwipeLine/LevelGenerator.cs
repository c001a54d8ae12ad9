/*
 * Plans and spawns the obstacle course in chunks. GenerateMap fills a 100 by 2 grid indexed by
 * column and row: row 0 holds top pieces and row 1 holds bottom pieces. Each cell is 0 for air, 1
 * for a top single, 2 for a bottom single, 3 for a top long or 4 for a bottom long.
 * LocalFixedUpdate calls ReadLevel whenever the obstacle parent reaches a whole multiple of five
 * units. ReadLevel spawns five columns from pooled or new objects and rebuilds the grid after the
 * last column.
 */
namespace SwipeLine
{
    using System.Collections.Generic;
    using UnityEngine;

    public class LevelGenerator
    {
        /// <summary>
        /// Indexed [column, row]; DeterminCanPlace both reads and writes cells in either row of a
        /// column.
        /// </summary>
        private byte[,] _obsMap;
        private Transform _obsTrans;
        /// <summary>
        /// Prefabs by index: 0 top single, 1 bottom single, 2 top long, 3 bottom long, 4 air.
        /// </summary>
        private GameObject[] _allObsticals;
        private PoolHandler _pHandler;
        private int _xStarting;
        /// <summary>
        /// Stays set while the parent's position remains on the same multiple of five, so each
        /// multiple triggers only one read.
        /// </summary>
        private bool _levelRead;

        public LevelGenerator(Transform _obsTransRef, GameObject[] _allObsRef, PoolHandler _pHandlerRef)
        {
            _obsTrans = _obsTransRef;
            _allObsticals = _allObsRef;
            _pHandler = _pHandlerRef;
        }

        /// <summary>
        /// Only columns 0, _space, 2*_space and so on below 100 are planned; every other cell keeps
        /// 0 and later spawns as air. Row 0 of a column is decided before row 1, so the top choice,
        /// and any cell it forces, shapes the bottom choice.
        /// </summary>
        public void GenerateMap(byte _space)
        {
            _obsMap = new byte[100, 2];
            List<byte> returnList = new List<byte>();

            for (byte x = 0; x < _obsMap.GetLongLength(0); x += _space)
            {
                for (byte y = 0; y < _obsMap.GetLongLength(1); y++)
                {
                    returnList = DeterminCanPlace(x, y);

                    // A cell that is already set, for instance forced while the column's other row
                    // was planned, keeps its value. Otherwise one allowed value is picked
                    // uniformly, or 0 is used when none is allowed.
                    if (_obsMap[x, y] == 0)
                    {
                        byte index = 0;

                        if (returnList.Count > 0)
                        {
                            index = (byte)Random.Range(0, returnList.Count);
                            _obsMap[x, y] = returnList[index];
                        }
                        else
                        {
                            _obsMap[x, y] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every current obstacle into the pools, restarts reading at column 0 and builds the
        /// grid that ReadLevel needs.
        /// </summary>
        public void Reset()
        {
            _pHandler.OnReset(_obsTrans);
            _xStarting = 0;

            GenerateMap(5);
        }

        /// <summary>
        /// True when the other row of the same column holds any piece.
        /// </summary>
        private bool YHasOpposite(byte _x, byte _y)
        {
            byte oppoY = _y == 0 ? (byte)1 : (byte)0;

            if (_obsMap[_x, oppoY] != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the other row holds a long piece of its own side: 3 in the top row, 4 in the
        /// bottom row.
        /// </summary>
        private bool YOppositeHasLongPlatform(byte _x, byte _y)
        {
            byte oppoY = _y == 0 ? (byte)1 : (byte)0;

            if (oppoY == 0)
            {
                return _obsMap[_x, oppoY] == 3;
            }
            else
            {
                return _obsMap[_x, oppoY] == 4;
            }
        }

        /// <summary>
        /// True only when x is at least 10 and the cells five and ten columns back in this row both
        /// hold this row's single, or both hold its long. E.g. for x = 20, row 0, long, cells
        /// [10,0] and [15,0] must both be 3. The byte loop stops after 5 because 0 fails the test.
        /// </summary>
        private bool HasTwoPrior(byte _x, byte _y, bool _isLong)
        {
            if (_x - 10 >= 0)
            {
                for (byte xOff = 10; xOff >= 5; xOff -= 5)
                {
                    if (_isLong)
                    {
                        if (_obsMap[_x - xOff, _y] != 3 && _y == 0)
                        {
                            return false;
                        }

                        if (_obsMap[_x - xOff, _y] != 4 && _y == 1)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (_obsMap[_x - xOff, _y] != 1 && _y == 0)
                        {
                            return false;
                        }

                        if (_obsMap[_x - xOff, _y] != 2 && _y == 1)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the values this cell may take, and may also write the column's other cell, or
        /// this cell itself, straight into the grid.
        /// </summary>
        private List<byte> DeterminCanPlace(byte _x, byte _y)
        {
            List<byte> validPicks = new List<byte>();

            if (_obsMap[_x, _y] != 0)
            {
                validPicks.Add(_obsMap[_x, _y]);
                return validPicks;
            }

            if (_x % 5 == 0)
            {
                // After two longs in this row, this cell may only be air or a single, and the
                // other row gets its own long if it is empty.
                if (HasTwoPrior(_x, _y, true) == true)
                {
                    if (_y == 0)
                    {
                        validPicks.Add(0);
                        validPicks.Add(1);

                        if (YHasOpposite(_x, _y) == false)
                        {
                            _obsMap[_x, 1] = 4;
                        }
                    }
                    else
                    {
                        validPicks.Add(0);
                        validPicks.Add(2);

                        if (YHasOpposite(_x, _y) == false)
                        {
                            _obsMap[_x, 0] = 3;
                        }
                    }
                }
                else if (HasTwoPrior(_x, _y, false))
                {
                    if (_y == 0)
                    {
                        validPicks.Add(3);

                        byte rand = Random.Range(0, 1) == 1 ? (byte)1 : (byte)0;
                        _obsMap[_x, 1] = 2;
                    }
                    else if (YOppositeHasLongPlatform(_x, _y) == false)
                    {
                        validPicks.Add(4);

                        _obsMap[_x, 0] = (byte)Random.Range(0, 1);
                    }
                    else
                    {
                        _obsMap[_x, 1] = 2;
                    }
                }
                else if (YHasOpposite(_x, _y))
                {
                    if (YOppositeHasLongPlatform(_x, _y))
                    {
                        if (_y == 0)
                        {
                            validPicks.Add(1);
                        }
                        else
                        {
                            validPicks.Add(2);
                        }
                    }
                    else
                    {
                        if (_y == 0)
                        {
                            validPicks.Add(0);
                            validPicks.Add(1);
                            validPicks.Add(3);
                        }
                        else
                        {
                            validPicks.Add(0);
                            validPicks.Add(2);
                            validPicks.Add(4);
                        }
                    }
                }
                else
                {
                    if (_y == 0)
                    {
                        validPicks.Add(1);
                        validPicks.Add(3);
                    }
                    else
                    {
                        validPicks.Add(2);
                        validPicks.Add(4);
                    }
                }
            }

            return validPicks;
        }

        /// <summary>
        /// Spawns both rows of five columns starting at _xStarting. With GenerateMap(5), as called
        /// here and in Reset, only the first of these columns is planned, so the other four yield
        /// eight air pieces. Every piece appears at x = 9, whatever its column.
        /// </summary>
        public void ReadLevel()
        {
            for (int x = _xStarting; x < 5 + _xStarting; x++)
            {
                for (int y = 0; y <= 1; y++)
                {
                    switch (_obsMap[x, y])
                    {
                        case 0:
                            SpawnAir(x);
                            break;
                        case 1:
                            SpawnTopSingle(x);
                            break;
                        case 2:
                            SpawnBotSingle(x);
                            break;
                        case 3:
                            SpawnTopLong(x);
                            break;
                        case 4:
                            SpawnBotLong(x);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Twenty reads cover the 100 columns; after columns 95 to 99 a fresh grid is built and
            // reading restarts at 0.
            _xStarting += 5;

            if (_xStarting >= 100)
            {
                GenerateMap(5);
                _xStarting = 0;
            }
        }

        /// <summary>
        /// The owner must call this, since it is not a Unity message. The parent's x is truncated
        /// toward zero first: e.g. from -5.0 to -5.99 the value is 5, so one read happens there,
        /// and reaching -6 clears the flag for the read at -10.
        /// </summary>
        public void LocalFixedUpdate()
        {
            int val = Mathf.Abs((int)_obsTrans.position.x);

            if (!_levelRead)
            {
                if (val % 5 == 0)
                {
                    ReadLevel();
                    _levelRead = true;
                }
            }
            else
            {
                if (val % 5 != 0)
                {
                    _levelRead = false;
                }
            }
        }

        /// <summary>
        /// Reuses the first pooled piece if there is one, otherwise instantiates prefab 0. Either
        /// way the piece ends up at (9, 0.215, 2) as a child of the obstacle parent, keeping that
        /// world position.
        /// </summary>
        private void SpawnTopSingle(int _x)
        {
            if (_pHandler.topSinglePool.Count == 0)
            {
                GameObject movingObstical = Object.Instantiate(_allObsticals[0], new Vector3(9f, 0.215f, 2f), Quaternion.identity) as GameObject;
                movingObstical.transform.SetParent(_obsTrans);
            }
            else
            {
                _pHandler.topSinglePool[0].parent = null;
                _pHandler.topSinglePool[0].transform.position = new Vector3(9f, 0.215f, 2f);
                _pHandler.topSinglePool[0].SetParent(_obsTrans);
                _pHandler.topSinglePool.RemoveAt(0);
            }
        }

        /// <summary>
        /// Same scheme as SpawnTopSingle, using the top-long pool and prefab 2.
        /// </summary>
        private void SpawnTopLong(int _x)
        {
            if (_pHandler.topLongPool.Count == 0)
            {
                GameObject movingObstical = Object.Instantiate(_allObsticals[2], new Vector3(9f, 0.215f, 2f), Quaternion.identity) as GameObject;
                movingObstical.transform.SetParent(_obsTrans);
            }
            else
            {
                _pHandler.topLongPool[0].parent = null;
                _pHandler.topLongPool[0].transform.position = new Vector3(9f, 0.215f, 2f);
                _pHandler.topLongPool[0].SetParent(_obsTrans);
                _pHandler.topLongPool.RemoveAt(0);
            }
        }

        /// <summary>
        /// Same scheme, using the bottom-single pool and prefab 1, placed at y = -0.216.
        /// </summary>
        private void SpawnBotSingle(int _x)
        {
            if (_pHandler.botSinglePool.Count == 0)
            {
                GameObject movingObstical = Object.Instantiate(_allObsticals[1], new Vector3(9f, -0.216f, 2f), Quaternion.identity) as GameObject;
                movingObstical.transform.SetParent(_obsTrans);
            }
            else
            {
                _pHandler.botSinglePool[0].parent = null;
                _pHandler.botSinglePool[0].transform.position = new Vector3(9f, -0.216f, 2f);
                _pHandler.botSinglePool[0].SetParent(_obsTrans);
                _pHandler.botSinglePool.RemoveAt(0);
            }
        }

        /// <summary>
        /// Same scheme, using the bottom-long pool and prefab 3, at y = -0.216.
        /// </summary>
        private void SpawnBotLong(int _x)
        {
            if (_pHandler.botLongPool.Count == 0)
            {
                GameObject movingObstical = Object.Instantiate(_allObsticals[3], new Vector3(9f, -0.216f, 2f), Quaternion.identity) as GameObject;
                movingObstical.transform.SetParent(_obsTrans);
            }
            else
            {
                _pHandler.botLongPool[0].parent = null;
                _pHandler.botLongPool[0].transform.position = new Vector3(9f, -0.216f, 2f);
                _pHandler.botLongPool[0].SetParent(_obsTrans);
                _pHandler.botLongPool.RemoveAt(0);
            }
        }

        /// <summary>
        /// Same scheme, using the air pool and prefab 4, at y = 0.
        /// </summary>
        private void SpawnAir(int _x)
        {
            if (_pHandler.air.Count == 0)
            {
                GameObject movingObstical = Object.Instantiate(_allObsticals[4], new Vector3(9f, 0f, 2f), Quaternion.identity) as GameObject;
                movingObstical.transform.SetParent(_obsTrans);
            }
            else
            {
                _pHandler.air[0].parent = null;
                _pHandler.air[0].transform.position = new Vector3(9f, 0f, 2f);
                _pHandler.air[0].SetParent(_obsTrans);
                _pHandler.air.RemoveAt(0);
            }
        }
    }
}
