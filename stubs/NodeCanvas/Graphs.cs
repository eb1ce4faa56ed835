// Stand-in for NodeCanvas and FlowCanvas: graph assets read from JSON graph files, behaviour trees ticked
// by their owner every frame, flow scripts wired port to port. Only what the game's tasks and nodes call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using NodeCanvas.Framework;
using UnityEngine;

namespace ParadoxNotion.Design
{
	/// <summary>
	/// These attributes throw their text away; NodeCanvas's keep it for the editor, which uses it
	/// to list, name and describe tasks.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public CategoryAttribute(string category) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class NameAttribute : Attribute
	{
		public NameAttribute(string name) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DescriptionAttribute : Attribute
	{
		public DescriptionAttribute(string description) { }
	}
}

namespace NodeCanvas.Framework
{
	public interface IBlackboard
	{
		Variable<T> GetVariable<T>(string name);
	}

	public abstract class Variable
	{
		public string name { get; internal set; }
		public abstract object objectValue { get; set; }
	}

	public class Variable<T> : Variable
	{
		public T value { get; set; }

		public override object objectValue
		{
			get => value;
			set => this.value = (T)value;
		}
	}

	public class Blackboard : MonoBehaviour, IBlackboard
	{
		readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>();

		public Variable AddVariable(string name, Type type)
		{
			var variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
			variable.name = name;
			variables[name] = variable;
			return variable;
		}

		public Variable SetValue(string name, object value)
		{
			if (!variables.TryGetValue(name, out var variable))
			{
				variable = AddVariable(name, value?.GetType() ?? typeof(object));
			}
			variable.objectValue = value;
			return variable;
		}

		public Variable<T> GetVariable<T>(string name) =>
			variables.TryGetValue(name, out var variable) ? variable as Variable<T> : null;

		internal object GetValue(string name) => variables.TryGetValue(name, out var variable) ? variable.objectValue : null;
	}

	/// <summary>A task field: the value the graph sets for it.</summary>
	public class BBParameter<T>
	{
		/// <summary>
		/// Holds only a constant; in NodeCanvas, a BBParameter can also be bound to a blackboard
		/// variable by name and then reads that variable.
		/// </summary>
		public T value { get; set; }

		public static implicit operator BBParameter<T>(T value) => new BBParameter<T> { value = value };
	}

	/// <summary>
	/// Only four values exist here; NodeCanvas also has Error and Optional.
	/// </summary>
	public enum Status
	{
		Failure,
		Success,
		Running,
		Resting,
	}

	public abstract class ActionTask
	{
		internal Status status = Status.Resting;
		internal Component owner;

		public IBlackboard blackboard { get; internal set; }

		protected virtual void OnExecute() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnStop() { }
		/// <summary>
		/// Nothing here ever calls OnPause, since graphs cannot be paused; NodeCanvas calls it when
		/// the graph pauses.
		/// </summary>
		protected virtual void OnPause() { }

		internal virtual void SetOwner(Component ownerComponent) => owner = ownerComponent;

		public void EndAction() => EndAction(true);

		public void EndAction(bool success)
		{
			if (status != Status.Running)
			{
				return;
			}
			status = success ? Status.Success : Status.Failure;
			OnStop();
		}

		internal Status Tick()
		{
			if (status != Status.Running)
			{
				status = Status.Running;
				OnExecute();
			}
			else
			{
				OnUpdate();
			}
			return status;
		}

		internal void Interrupt()
		{
			if (status == Status.Running)
			{
				status = Status.Resting;
				OnStop();
			}
			status = Status.Resting;
		}
	}

	public abstract class ActionTask<T> : ActionTask where T : Component
	{
		public T agent { get; private set; }

		internal override void SetOwner(Component ownerComponent)
		{
			base.SetOwner(ownerComponent);
			agent = ownerComponent.GetComponent<T>();
		}
	}

	/// <summary>Reads a graph file's JSON: types by full name, fields and values set as NodeCanvas would.</summary>
	static class GraphJson
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Type ResolveType(string name)
		{
			if (!types.TryGetValue(name, out var type))
			{
				type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
					?? throw new ArgumentException("Graph: unknown type " + name);
				types[name] = type;
			}
			return type;
		}

		public static object Convert(JsonElement json, Type type)
		{
			if (type == typeof(Vector3))
			{
				var a = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
				return new Vector3(a[0], a[1], a[2]);
			}
			if (type == typeof(Quaternion))
			{
				var a = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
				return Quaternion.Euler(a[0], a[1], a[2]);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, json.GetString(), true);
			}
			if (type == typeof(string))
			{
				return json.GetString();
			}
			if (type == typeof(bool))
			{
				return json.GetBoolean();
			}
			return System.Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
		}

		/// <summary>Sets public fields; a BBParameter field gets a parameter holding the value.</summary>
		public static void SetFields(object target, JsonElement fields)
		{
			foreach (var property in fields.EnumerateObject())
			{
				var field = target.GetType().GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					?? throw new ArgumentException("Graph: no field " + property.Name + " on " + target.GetType().Name);
				Type ft = field.FieldType;
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(BBParameter<>))
				{
					object parameter = Activator.CreateInstance(ft);
					ft.GetProperty("value").SetValue(parameter, Convert(property.Value, ft.GetGenericArguments()[0]));
					field.SetValue(target, parameter);
				}
				else
				{
					field.SetValue(target, Convert(property.Value, ft));
				}
			}
		}

		/// <summary>As NodeCanvas deserializes: a BBParameter field left unset still holds a parameter.</summary>
		public static void FillParameters(object target)
		{
			foreach (var field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Type ft = field.FieldType;
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(BBParameter<>) && field.GetValue(target) == null)
				{
					field.SetValue(target, Activator.CreateInstance(ft));
				}
			}
		}
	}
}

namespace NodeCanvas.BehaviourTrees
{
	abstract class BTNode
	{
		public abstract Status Tick();
		public abstract void Reset();
		public abstract IEnumerable<ActionTask> Tasks();
	}

	sealed class ActionNode : BTNode
	{
		public ActionTask task;

		public override Status Tick() => task.Tick();
		public override void Reset() => task.Interrupt();
		public override IEnumerable<ActionTask> Tasks() { yield return task; }
	}

	/// <summary>A condition leaf, {"check": "Type.Method", "of": "variable"}: succeeds when the game's static
	/// bool method, given that blackboard variable, returns true.</summary>
	sealed class CheckTask : ActionTask
	{
		public MethodInfo method;
		public string variable;

		protected override void OnExecute()
		{
			var read = typeof(IBlackboard).GetMethod("GetVariable").MakeGenericMethod(method.GetParameters()[0].ParameterType);
			var value = (Variable)read.Invoke(blackboard, new object[] { variable });
			EndAction((bool)method.Invoke(null, new[] { value?.objectValue }));
		}
	}

	/// <summary>Sequence (all must succeed), Selector (first success) or Repeat (runs its child forever).</summary>
	sealed class CompositeNode : BTNode
	{
		public string kind;
		public List<BTNode> children = new List<BTNode>();
		int current;

		public override Status Tick()
		{
			if (kind == "Repeat")
			{
				var s = children[0].Tick();
				if (s != Status.Running)
				{
					children[0].Reset();
				}
				return Status.Running;
			}
			bool isSequence = kind == "Sequence";
			while (current < children.Count)
			{
				var s = children[current].Tick();
				if (s == Status.Running)
				{
					return s;
				}
				children[current].Reset();
				if (isSequence ? s == Status.Failure : s == Status.Success)
				{
					current = 0;
					return s;
				}
				current++;
			}
			current = 0;
			return isSequence ? Status.Success : Status.Failure;
		}

		public override void Reset()
		{
			foreach (var child in children)
			{
				child.Reset();
			}
			current = 0;
		}

		public override IEnumerable<ActionTask> Tasks() => children.SelectMany(c => c.Tasks());
	}

	public class BehaviourTree : UnityEngine.Object, IResourceText
	{
		string json;
		internal BTNode root;

		public void LoadFromText(string text)
		{
			json = text;
			using (var doc = JsonDocument.Parse(text))
			{
				root = Parse(doc.RootElement.GetProperty("root"));
			}
		}

		/// <summary>
		/// The JSON shape read here (task with fields, check with of, or type with children) is
		/// this stub's own; NodeCanvas serializes graphs in its own format.
		/// </summary>
		static BTNode Parse(JsonElement e)
		{
			if (e.TryGetProperty("task", out var taskName))
			{
				var task = (ActionTask)Activator.CreateInstance(GraphJson.ResolveType(taskName.GetString()));
				if (e.TryGetProperty("fields", out var fields))
				{
					GraphJson.SetFields(task, fields);
				}
				GraphJson.FillParameters(task);
				return new ActionNode { task = task };
			}
			if (e.TryGetProperty("check", out var check))
			{
				string name = check.GetString();
				int dot = name.LastIndexOf('.');
				var method = GraphJson.ResolveType(name.Substring(0, dot)).GetMethod(name.Substring(dot + 1))
					?? throw new ArgumentException("Graph: no method " + name);
				return new ActionNode { task = new CheckTask { method = method, variable = e.GetProperty("of").GetString() } };
			}
			var node = new CompositeNode { kind = e.GetProperty("type").GetString() };
			foreach (var child in e.GetProperty("children").EnumerateArray())
			{
				node.children.Add(Parse(child));
			}
			return node;
		}

		/// <summary>Every copy has task instances of its own.</summary>
		protected internal override UnityEngine.Object Copy()
		{
			var copy = new BehaviourTree { name = name };
			copy.LoadFromText(json);
			return copy;
		}
	}

	/// <summary>Ticks its tree every frame once started; with repeat, a finished tree starts again.</summary>
	public class BehaviourTreeOwner : MonoBehaviour
	{
		bool running;

		public BehaviourTree behaviour { get; set; }
		public IBlackboard blackboard { get; set; }
		public bool repeat { get; set; } = true;

		public void StartBehaviour()
		{
			if (behaviour == null || running)
			{
				return;
			}
			foreach (var task in behaviour.root.Tasks())
			{
				task.blackboard = blackboard;
				task.SetOwner(this);
			}
			running = true;
		}

		public void StopBehaviour()
		{
			if (running)
			{
				running = false;
				behaviour?.root.Reset();
			}
		}

		public void OnEnable() => StartBehaviour();
		public void OnDisable() => StopBehaviour();

		public void Update()
		{
			if (!running || behaviour == null)
			{
				return;
			}
			var status = behaviour.root.Tick();
			if (status != Status.Running)
			{
				behaviour.root.Reset();
				if (!repeat)
				{
					running = false;
				}
			}
		}
	}
}

namespace FlowCanvas
{
	public delegate void FlowHandler(Flow f);
	public delegate T ValueHandler<T>();

	/// <summary>A token passed along a flow.</summary>
	public struct Flow
	{
		public Flow(float ticks)
		{
			this.ticks = ticks;
		}

		public float ticks;
	}

	public sealed class FlowInput
	{
		internal FlowHandler handler;
	}

	public sealed class FlowOutput
	{
		internal readonly List<FlowInput> targets = new List<FlowInput>();

		public void Call(Flow f)
		{
			foreach (var target in targets.ToArray())
			{
				target.handler(f);
			}
		}
	}

	public abstract class ValueOutput
	{
		internal abstract object GetObject();
	}

	public sealed class ValueOutput<T> : ValueOutput
	{
		internal ValueHandler<T> getter;

		internal override object GetObject() => getter();
	}

	public abstract class ValueInput
	{
		internal ValueOutput source;
		internal object constant;
	}

	/// <summary>Pulls from its connected output on every read; else the graph's constant, else default.</summary>
	public sealed class ValueInput<T> : ValueInput
	{
		public T value
		{
			get
			{
				if (source != null)
				{
					object v = source.GetObject();
					return v is T t ? t : (v == null ? default(T) : (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture));
				}
				return constant is T c ? c : default(T);
			}
		}
	}

	public abstract class FlowNode
	{
		internal readonly Dictionary<string, FlowInput> flowInputs = new Dictionary<string, FlowInput>();
		internal readonly Dictionary<string, FlowOutput> flowOutputs = new Dictionary<string, FlowOutput>();
		internal readonly Dictionary<string, ValueInput> valueInputs = new Dictionary<string, ValueInput>();
		internal readonly Dictionary<string, ValueOutput> valueOutputs = new Dictionary<string, ValueOutput>();
		internal readonly Dictionary<string, Type> valueInputTypes = new Dictionary<string, Type>();

		[AttributeUsage(AttributeTargets.Class)]
		public class ContextDefinedInputsAttribute : Attribute
		{
			public ContextDefinedInputsAttribute(params Type[] types) { }
		}

		public IBlackboard graphBlackboard { get; internal set; }

		protected virtual void RegisterPorts() { }

		internal void Register() => RegisterPorts();

		public virtual void OnGraphStarted() { }
		public virtual void OnGraphStoped() { }

		protected FlowInput AddFlowInput(string name, FlowHandler handler)
		{
			var port = new FlowInput { handler = handler };
			flowInputs[name] = port;
			return port;
		}

		protected FlowOutput AddFlowOutput(string name)
		{
			var port = new FlowOutput();
			flowOutputs[name] = port;
			return port;
		}

		/// <summary>
		/// ID is ignored and ports are keyed by name alone; in FlowCanvas, an ID keeps a port's
		/// connections when its name changes.
		/// </summary>
		protected ValueInput<T> AddValueInput<T>(string name, string ID = "")
		{
			var port = new ValueInput<T>();
			valueInputs[name] = port;
			valueInputTypes[name] = typeof(T);
			return port;
		}

		protected ValueOutput<T> AddValueOutput<T>(string name, ValueHandler<T> getter)
		{
			var port = new ValueOutput<T> { getter = getter };
			valueOutputs[name] = port;
			return port;
		}
	}

	public abstract class FlowControlNode : FlowNode
	{
	}

	public abstract class EventNode : FlowNode
	{
	}

	/// <summary>A value node: whether its "Value" is the object the graph's blackboard holds under "Variable",
	/// as a graph tells an event about its own entity from one about another.</summary>
	public sealed class IsBlackboardVariableNode : FlowControlNode
	{
		ValueInput<object> value;
		ValueInput<string> variable;

		protected override void RegisterPorts()
		{
			value = AddValueInput<object>("Value");
			variable = AddValueInput<string>("Variable");
			AddValueOutput<bool>("Result", () => graphBlackboard is Blackboard b && value.value != null && value.value.Equals(b.GetValue(variable.value)));
		}
	}

	/// <summary>
	/// Graph file: <c>{"nodes": [{"id", "type", "values": {port: constant}}], "connections": [{"from", "out", "to", "in"}]}</c>.
	/// </summary>
	public class FlowScript : UnityEngine.Object, IResourceText
	{
		string json;
		internal readonly List<FlowNode> nodes = new List<FlowNode>();

		public void LoadFromText(string text)
		{
			json = text;
			var byId = new Dictionary<string, FlowNode>();
			using (var doc = JsonDocument.Parse(text))
			{
				foreach (var e in doc.RootElement.GetProperty("nodes").EnumerateArray())
				{
					var node = (FlowNode)Activator.CreateInstance(GraphJson.ResolveType(e.GetProperty("type").GetString()));
					node.Register();
					if (e.TryGetProperty("values", out var values))
					{
						foreach (var v in values.EnumerateObject())
						{
							node.valueInputs[v.Name].constant = GraphJson.Convert(v.Value, node.valueInputTypes[v.Name]);
						}
					}
					byId[e.GetProperty("id").GetString()] = node;
					nodes.Add(node);
				}
				if (doc.RootElement.TryGetProperty("connections", out var connections))
				{
					foreach (var c in connections.EnumerateArray())
					{
						var from = byId[c.GetProperty("from").GetString()];
						var to = byId[c.GetProperty("to").GetString()];
						string output = c.GetProperty("out").GetString(), input = c.GetProperty("in").GetString();
						if (from.flowOutputs.TryGetValue(output, out var flowOut))
						{
							flowOut.targets.Add(to.flowInputs[input]);
						}
						else
						{
							to.valueInputs[input].source = from.valueOutputs[output];
						}
					}
				}
			}
		}

		protected internal override UnityEngine.Object Copy()
		{
			var copy = new FlowScript { name = name };
			copy.LoadFromText(json);
			return copy;
		}
	}

	/// <summary>Starts its script when enabled and stops it when disabled.</summary>
	public class FlowScriptController : MonoBehaviour
	{
		bool running;

		public FlowScript behaviour { get; set; }
		public IBlackboard blackboard { get; set; }

		public void StartBehaviour()
		{
			if (behaviour == null || running)
			{
				return;
			}
			running = true;
			foreach (var node in behaviour.nodes)
			{
				node.graphBlackboard = blackboard;
			}
			foreach (var node in behaviour.nodes)
			{
				node.OnGraphStarted();
			}
		}

		public void StopBehaviour()
		{
			if (running)
			{
				running = false;
				foreach (var node in behaviour.nodes)
				{
					node.OnGraphStoped();
				}
			}
		}

		public void OnEnable() => StartBehaviour();
		public void OnDisable() => StopBehaviour();
	}
}
