using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>
    /// A document that the host shell opens: it sets the Title and hands the parameters to SetUp.
    /// </summary>
    public class DocumentBase : UserControl
    {
        public string Title = "";

        public virtual void SetUp(Dictionary<string, Object> dicParamater)
        {

        }
    }
}
