/*
 * Bind ties a model parameter to a slot in a HART command's request or response data. The
 * parameter is either given directly or named by a text expression that CalculateVariable resolves
 * against a FieldDeviceModel. Resolution scans the expression one character at a time. Text before
 * '[' names an entry in model.Arrays, and text before '.' names an entry in model.Collections. The
 * contents of each bracket pair are resolved recursively to a parameter whose value selects the
 * array entry. Text with neither marker is looked up in model.Parameters. For expression binds,
 * Variable is null until CalculateVariable has run.
 */
using System;
using Solmera.Dalnoren.Framework;


namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// Connection binding between Field Device Model's Parameter and Hart command value
    /// </summary>
    public class Bind
    {
        /// <summary>
        /// Construct binding for using variable
        /// </summary>
        /// <param name="index">Parameter index number</param>
        /// <param name="variable">Binded parameter</param>
        /// <param name="type">Transfer data type</param>
        /// <param name="size">Transfer data size in byte</param>
        public Bind(uint index, IParameter variable, BindType type, ushort size)
        {
            Index = index;
            Variable = variable;
            Type = type;
            Size = size;
        }

        /// <summary>
        /// Construct binding for using expression
        /// </summary>
        /// <param name="index">Parameter index number</param>
        /// <param name="expression">Expression from which the size will be taken</param>
        /// <param name="size">Transfer data size in byte</param>
        public Bind(uint index, string expression, ushort size = 0)
        {
            Index = index;
            Expression = expression;
            // The type is fixed to Expression, so CalculateVariable is the only place Variable
            // gets set for this bind.
            Type = BindType.Expression;
            Size = size;
        }

        /// <summary>
        /// Parameter index number
        /// </summary>
        public uint Index { get; }
        /// <summary>
        /// Transfer data type
        /// </summary>
        public BindType Type { get; }
        /// <summary>
        /// Binded parameter
        /// </summary>
        public IParameter Variable { get; set; }
        /// <summary>
        /// Expression form which the size will be taken if variable is not set
        /// </summary>
        public string Expression { get; }
        /// <summary>
        /// Transfer data size in byte
        /// </summary>
        public ushort Size { get; private set; }

        public void CalculateVariable(FieldDeviceModel model)
        {
            if (Type == BindType.Expression)
            {
                Variable = ExpressionHandling(Expression, model);
                // A size of 0 means "take it from the resolved parameter"; a nonzero size passed
                // to the constructor is kept.
                if (Size == 0)
                {
                    Size = Variable.Info.Size;
                }
            }
        }

        private IParameter ExpressionHandling(string expression, FieldDeviceModel model)
        {
            object ret = null;
            for (int i = 0; i < expression.Length; i++)
            {
                if (expression[i] == '[')
                {
                    // FindEndArray skips nested brackets, so in "a[b[c]]" the index text for the
                    // outer bracket is "b[c]".
                    int endIndex = FindEndArray(i, expression);
                    if(endIndex == -1)
                    {
                        throw new Exception("Broken array");
                    }

                    if(ret == null)
                    {
                        var tmpName = expression.Substring(0, i);
                        model.Arrays.TryGetValue(tmpName, out IParametersArray tmpArr);
                        ret = tmpArr;
                    }
                    else if (ret is string str)
                    {
                        model.Arrays.TryGetValue(str, out IParametersArray tmpArr);
                        ret = tmpArr;
                    }

                    // For "arr[idx]" the '[' is at 3 and the matching ']' is at 7, so Substring(4,
                    // 3) yields "idx".
                    string arrayIndex = expression.Substring(i + 1, endIndex - i - 1);
                    IParameter param = ExpressionHandling(arrayIndex, model);
                    int index = 0;
                    // When DataQuality is 0, the validation default is used as the index instead
                    // of the device value.
                    if (param.Value.DataQuality == 0)
                    {
                        index = Convert.ToInt32(param.Validation.GetDefaultValue());
                    }
                    else
                    {
                        index = Convert.ToInt32(param.Value.DeviceValue);
                    }

                    // The first entry whose Index equals the computed index is taken. UpdateValue
                    // receives the whole entry list before that entry's value becomes the current
                    // object.
                    foreach (var item in ((IParametersArray)ret).EntryList)
                    {
                        if (index == item.Index)
                        {
                            item.UpdateValue(((IParametersArray)ret).EntryList);
                            ret = item.Value;
                            break;
                        }
                    }

                    // The loop resumes after the ']'. On this pass the '.' check below sees ']'
                    // and does nothing.
                    i = endIndex;
                }

                if (expression[i] == '.')
                {
                    if(ret == null)
                    {
                        var tmpName = expression.Substring(0, i);
                        model.Collections.TryGetValue(tmpName, out IParametersCollection param);
                        ret = param;
                    }
                    else if (ret is string str)
                    {
                        model.Collections.TryGetValue(str, out IParametersCollection param);
                        ret = param;
                    }

                    // The entry name runs to the next '[' or '.', or to the end of the text when
                    // there is neither.
                    int endIndex = FindEndCollection(i, expression);
                    if (endIndex == -1)
                    {
                        endIndex = expression.Length;
                    }
                    string entryName = expression.Substring(i + 1, endIndex - i - 1);
                    ((IParametersCollection)ret).EntryList.TryGetValue(entryName, out IParametersCollectionEntry entry);
                    ret = entry.Value;
                    // The loop's i++ then lands exactly on the delimiter. For "c.x.y", the first
                    // '.' is at 1 and the end is 3, so the name is "x", i becomes 2, and the '.'
                    // at 3 is handled next.
                    i = endIndex - 1;
                }
            }

            // ret is still null only when the text had no '[' or '.', so the whole text is a plain
            // parameter name.
            if (ret == null)
            {
                model.Parameters.TryGetValue(expression, out IParameter param);
                ret = param;
            }

            return (IParameter)ret;
        }

        private int FindEndCollection(int start, string expression)
        {
            // Returns the index of the next '[' or '.' after start, or -1 if neither occurs.
            for (int i = start + 1; i < expression.Length; i++)
            {
                if (expression[i] == '[')
                {
                    return i;
                }
                else if (expression[i] == '.')
                {
                    return i;
                }
            }
            return -1;
        }

        private int FindEndArray(int start, string expression)
        {
            // The depth starts at 1 for the opening bracket at start. Each '[' adds one, and the
            // ']' seen while the depth is 1 is the match; -1 means it was never closed.
            int inArray = 1;
            for (int i = start + 1; i < expression.Length; i++)
            {
                if (expression[i] == '[')
                    inArray++;
                if (expression[i] == ']')
                {
                    if (inArray == 1)
                        return i;
                    else
                        inArray--;
                }
            }
            return -1;
        }
    }
}
