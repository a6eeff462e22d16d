using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CalmScript
{
    /// <summary>
    /// A node of a visual script. The executor gives it its inputs, calls OnExecuted, then Update
    /// every frame until the node calls SetAsDone.
    /// </summary>
    public abstract class ScriptAction
    {
        private readonly List<string> errors = new List<string>();

        /// <summary>
        /// The executor running this node, while it runs.
        /// </summary>
        public ScriptExecutor CurrentExecutor { get; internal set; }

        /// <summary>
        /// Whether the node has finished.
        /// </summary>
        public bool IsDone { get; private set; }

        /// <summary>
        /// Errors the node reported.
        /// </summary>
        public IList<string> Errors
        {
            get { return errors.AsReadOnly(); }
        }

        /// <summary>
        /// Called when the node fires.
        /// </summary>
        protected abstract void OnExecuted();

        /// <summary>
        /// Called before the node runs.
        /// </summary>
        protected virtual void OnInit(bool stage)
        {
        }

        /// <summary>
        /// Called after the node has finished.
        /// </summary>
        protected virtual void OnDeinit(bool stage)
        {
        }

        /// <summary>
        /// Called every frame while the node runs.
        /// </summary>
        public virtual void Update(float dt)
        {
        }

        /// <summary>
        /// Ends the node.
        /// </summary>
        protected void SetAsDone()
        {
            IsDone = true;
        }

        /// <summary>
        /// Reports an error of the node.
        /// </summary>
        protected void LogError(string message)
        {
            errors.Add(message);
            Debug.LogError(GetType().Name + ": " + message);
        }

        /// <summary>
        /// Gives the input port of that name its value, as the graph does.
        /// </summary>
        public void SetInput(string portName, object value)
        {
            ((IInputPort)Port(portName)).SetValue(value);
        }

        /// <summary>
        /// The value of the output port of that name.
        /// </summary>
        public object GetOutput(string portName)
        {
            return ((IOutputPort)Port(portName)).Value;
        }

        /// <summary>
        /// Connects a node to the trigger port of that name.
        /// </summary>
        public void Connect(string portName, ScriptAction action)
        {
            ((TriggerPort)Port(portName)).Connect(action);
        }

        private object Port(string portName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ScriptPortAttribute port = field.GetCustomAttribute<ScriptPortAttribute>();
                    if (port != null && port.Name.Trim() == portName)
                    {
                        return field.GetValue(this);
                    }
                }
            }
            throw new ArgumentException("No port named " + portName + " on " + GetType().Name);
        }

        internal void Start(ScriptExecutor executor)
        {
            CurrentExecutor = executor;
            IsDone = false;
            errors.Clear();
            OnInit(true);
            OnExecuted();
        }

        internal void Finish()
        {
            OnDeinit(true);
            CurrentExecutor = null;
        }
    }
}
