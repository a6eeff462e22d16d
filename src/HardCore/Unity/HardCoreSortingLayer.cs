/*
 * Wraps a sorting layer name that converts implicitly to and from string.
 */
namespace HardCore.Unity
{
    using System;
    using UnityEngine;

    [Serializable]
    public class HardCoreSortingLayer
    {
        public string Name;

        public HardCoreSortingLayer(string layerName)
        {
            this.Name = layerName;
        }

        public static implicit operator HardCoreSortingLayer(string layerName)
        {
            return new HardCoreSortingLayer(layerName);
        }

        /// <summary>
        /// Converting a null layer throws NullReferenceException.
        /// </summary>
        public static implicit operator string(HardCoreSortingLayer layer)
        {
            return layer.Name;
        }
    }
}
