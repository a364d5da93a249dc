/*
 * Converts between the multi-dimensional arrays that automation callers pass in or receive and the
 * flat element sequence held by an IValueStore. On write, CorrectInputValueDimensionsAndSetValue
 * checks the caller's total element count against the store's X, Y and Z sizes, then flattens a
 * rank-2 or rank-3 array with the first index varying fastest. On read,
 * CorrectOutputValueDimensions takes the shape from the variable description's Dimensions and
 * rebuilds an Object array in that same order, so a written value read back lands on the same
 * indices. The two GetElementCount overloads supply the counts both paths compare.
 */
using System;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.DataTypes;
using torneTec.ValueStoreKernelLib3;
using torneTec.VariablesManagementLibrary.Helpers;
using torneTec.VariablesManagementLibrary.Properties;

namespace torneTec.VariablesManagementLibrary.Automation
{
    /// <summary>
    /// Adds only protected helpers to XaBaseVariable and keeps no state of its own.
    /// </summary>
    public class XaArrayBase : XaBaseVariable
    {
        // Constructor
        public XaArrayBase(IVDVariable variable)
            : base(variable)
        {
        }

        /// <summary>
        /// Only the total element count is checked, not the shape: a 3 by 4 input is accepted for a
        /// store sized 2 by 6, since both hold 12 elements. Non-array input, null included, throws
        /// the must-be-an-array ServiceException, and a count mismatch throws the
        /// wrong-element-count one, both before the store is written.
        /// </summary>
        protected void CorrectInputValueDimensionsAndSetValue(IValueStore valueStore, object value)
        {
            Array inputArray = value as Array;

            if (inputArray != null)
            {
                int valueStoreElementCount = GetElementCount(valueStore);
                int inputValueElementCount = inputArray.Length;

                if (valueStoreElementCount == inputValueElementCount)
                {
                    int inputValueDimensions = inputArray.Rank;

                    switch (inputValueDimensions)
                    {
                        case 1:
                            {
                                // A rank-1 array is handed to the store as the caller's own
                                // object, with no new flat array built.
                                valueStore.Value = value;
                                break;
                            }
                        case 2:
                            {
                                // Length of dimension 0, the index that varies fastest in the flat
                                // result.
                                int columnCount = inputArray.GetLength(0);
                                int rowCount = inputArray.GetLength(1);
                                int index = 0;
                                Object[] valueFlat = new Object[inputValueElementCount];

                                // The flat index is j + i * columnCount. For a [2,3] input,
                                // element [1,2] lands at 1 + 2 * 2 = 5. valueFlat has
                                // inputArray.Length slots, which equals columnCount * rowCount, so
                                // index never runs past the end.
                                for (int i = 0; i < rowCount; i++)
                                {
                                    for (int j = 0; j < columnCount; j++)
                                    {
                                        valueFlat.SetValue(inputArray.GetValue(j, i), index);

                                        index++;
                                    }
                                }

                                valueStore.Value = valueFlat;
                                break;
                            }
                        case 3:
                            {
                                int columnCount = inputArray.GetLength(0);
                                int rowCount = inputArray.GetLength(1);
                                int supplementCount = inputArray.GetLength(2);
                                int index = 0;
                                Object[] valueFlat = new Object[inputValueElementCount];

                                // Same order extended by one level: the flat index is j + i *
                                // columnCount + k * columnCount * rowCount. For a [2,3,4] input,
                                // element [1,0,2] goes to 1 + 0 + 2 * 6 = 13.
                                for (int k = 0; k < supplementCount; k++)
                                {
                                    for (int i = 0; i < rowCount; i++)
                                    {
                                        for (int j = 0; j < columnCount; j++)
                                        {
                                            valueFlat.SetValue(inputArray.GetValue(j, i, k), index);

                                            index++;
                                        }
                                    }
                                }

                                valueStore.Value = valueFlat;
                                break;
                            }
                        default:
                            {
                                // better not to end up down here!!!
                                break;
                            }
                    }
                }
                else
                {
                    throw new ServiceException(Resources.ToolautomationErrorWrongElementCount);
                }
            }
            else
            {
                throw new ServiceException(Resources.ToolautomationErrorValueMustBeAnArray);
            }
        }

        /// <summary>
        /// Returns the store's value reshaped to the Dimensions listed by the variable description.
        /// If the description implements both interfaces, the value block's Dimensions are used,
        /// because that check runs second and overwrites. When neither supplies dimensions, the raw
        /// store value is returned unchanged.
        /// </summary>
        protected object CorrectOutputValueDimensions(IValueStore valueStore)
        {
            Object outputValue = valueStore.Value;
            ILongs dimensions = null;
            
            var varDescMeasArray = VarDescVariable as IVDMeasurementArray;
            
            if (varDescMeasArray != null)
            {
                dimensions = varDescMeasArray.Dimensions;
            }

            var varDescValueBlock = VarDescVariable as IVDValueBlock;
            
            if (varDescValueBlock != null)
            {
                dimensions = varDescValueBlock.Dimensions;
            }

            if (dimensions != null)
            {
                // The rank comes from how many entries Dimensions lists, not from the store's own
                // X, Y and Z sizes.
                int inputValueDimensions = dimensions.Count;
                var valueStoreArray = valueStore.Value as Array;
                int valueStoreElementCount = GetElementCount(valueStore);
                // Must equal the store's count, or the wrong-element-count ServiceException below
                // is thrown.
                int inputValueElementCount = GetElementCount(dimensions);

                if (valueStoreElementCount == inputValueElementCount)
                {
                    int columnCount;
                    int rowCount;
                    int supplementCount;

                    switch (inputValueDimensions)
                    {
                        case 1:
                            {
                                // For rank 1 the store's array is returned as is; if the store
                                // value is not an Array, this returns null.
                                outputValue = valueStoreArray;
                                break;
                            }
                        case 2:
                            {
                                // Reverses the write path's flattening: flat index j + i *
                                // columnCount fills [j, i], so element 5 of a 2 by 3 shape returns
                                // to [1, 2].
                                columnCount = dimensions.Item(0);
                                rowCount = dimensions.Item(1);
                                var valueArray = new Object[columnCount, rowCount];
                                int index = 0;

                                for (int i = 0; i < rowCount; i++)
                                {
                                    for (int j = 0; j < columnCount; j++)
                                    {
                                        // If the store value is not an Array, the loops still run
                                        // and every cell stays null, giving an all-null array of
                                        // the described shape.
                                        if (valueStoreArray != null)
                                        {
                                            valueArray[j, i] = valueStoreArray.GetValue(index);
                                        }

                                        index++;
                                    }
                                }

                                outputValue = valueArray;
                                break;
                            }
                        case 3:
                            {
                                columnCount = dimensions.Item(0);
                                rowCount = dimensions.Item(1);
                                supplementCount = dimensions.Item(2);
                                var valueArray = new Object[columnCount, rowCount, supplementCount];
                                int index = 0;

                                for (int k = 0; k < supplementCount; k++)
                                {
                                    for (int i = 0; i < rowCount; i++)
                                    {
                                        for (int j = 0; j < columnCount; j++)
                                        {
                                            if (valueStoreArray != null)
                                            {
                                                valueArray[j, i, k] = valueStoreArray.GetValue(index);
                                            }

                                            index++;
                                        }
                                    }
                                }

                                outputValue = valueArray;
                                break;
                            }
                        default:
                            {
                                // better not to end up down here!!!
                                break;
                            }
                    }
                }
                else
                {
                    throw new ServiceException(Resources.ToolautomationErrorWrongElementCount);
                }
            }
            
            return outputValue;
        }

        /// <summary>
        /// Multiplies the store's nonzero X, Y and Z sizes, treating a zero as an absent dimension.
        /// X = 4, Y = 0, Z = 3 gives 12. X = 0, Y = 5 starts from 1 and gives 5. All three zero, or
        /// a null store, gives 0.
        /// </summary>
        protected int GetElementCount(IValueStore valueStore)
        {
            int elementCount = 0;

            if (valueStore != null)
            {
                int xDimension = valueStore.XDimension;
                int yDimension = valueStore.YDimension;
                int zDimension = valueStore.ZDimension;

                if (xDimension != 0 || yDimension != 0 || zDimension != 0)
                {
                    if (xDimension != 0)
                    {
                        elementCount = xDimension;
                    }
                    else
                    {
                        elementCount = 1;
                    }

                    if (yDimension != 0)
                    {
                        elementCount *= yDimension;
                    }

                    if (zDimension != 0)
                    {
                        elementCount *= zDimension;
                    }
                }
            }

            return elementCount;
        }

        /// <summary>
        /// Multiplies only the positive entries. If none is positive, emptyDimensions stays true
        /// and the seed of 1 is replaced by 0. Entries 3, 0, 4 give 12; an empty list gives 0.
        /// arrayDimensions must not be null, because Count is read without a check.
        /// </summary>
        protected int GetElementCount(ILongs arrayDimensions)
        {
            int elementCount = 1;

            int inputValueDimensions = arrayDimensions.Count;
            var emptyDimensions = true;
            
            for (int i = 0; i < inputValueDimensions; i++)
            {
                int dimension = arrayDimensions.Item(i);
                
                if (dimension > 0)
                {
                    elementCount *= dimension;
                    emptyDimensions = false;
                }
            }

            if (emptyDimensions)
            {
                elementCount = 0;
            }
            
            return elementCount;
        }
    }
}
