/*
 * Writes a value into a labelled parameter held by paramsControler, either replacing it with the
 * text in data.path or adding that text to, or subtracting it from, the current value. The first
 * switch turns Add and Dec into a new text value. The second switch hands that text to the Update
 * call that matches the parameter type. Object parameters instead copy the GameObject stored under
 * data.setLabel.
 */
using UnityEngine;



namespace NORROVIO.BehaviourTree
{
	public class ActSetParameter : Action
	{
		/// <summary>
		/// Display strings, one per SetType value in the same order.
		/// </summary>
		public static readonly string[] arrayDescription = new string[] {
			"セット",
			"加算",
			"減算"
		};

		public enum SetType
		{
			Set,
			Add,
			Dec
		}

		[System.Serializable]
		public struct Data
		{
			public string label;
			public TypeBase type;
			public string path;
			public SetType setType;
			public string setLabel;
		}

		public Data data;
		public GameObject _object;


		protected override void OnStart()
		{
		}

		protected override TypeStatus OnUpdate()
		{
			string modifiedPath = data.path;

			switch(data.type)
			{
				// With a current value of 2.5 and a path of "1", Add gives "3.5" and Dec gives
				// "1.5". Set sends the path unchanged.
				case TypeBase.Float:
					// データがあらかじめあれば計算を行う
					float updatePath = CommonUtillity.FloatParse(modifiedPath);
					float nowValue = paramsControler.GetObject<float>(data.label);
					switch(data.setType)
					{
						case SetType.Set: break;
						case SetType.Add: modifiedPath = (nowValue + updatePath).ToString(); break;
						case SetType.Dec: modifiedPath = (nowValue - updatePath).ToString(); break;
					}

					break;

				case TypeBase.FloatArray:
					// The path is split on '|', '/' or space, each part is combined with the
					// current element at the same index, and the parts are rejoined with '|'. For
					// example, current {1,2} with path "3|4" and Dec gives "-2|-2". The current
					// array must have at least as many elements as the path has parts.
					string[] splitPath = modifiedPath.Split(new char[] { '|', '/', ' ' }); // |か/で分割
					float[] nowValueArray = paramsControler.GetObject<float[]>(data.label);

					switch(data.setType)
					{
						case SetType.Set:
							break;

						case SetType.Add:
							modifiedPath = "";
							for(int i = 0; i < splitPath.Length; i++)
							{
								if(i != 0)
								{
									modifiedPath += "|";
								}

								float parsePath = CommonUtillity.FloatParse(splitPath[i]);

								parsePath += nowValueArray[i];

								modifiedPath += parsePath;
							}
							break;

						case SetType.Dec:
							modifiedPath = "";
							for(int i = 0; i < splitPath.Length; i++)
							{
								if(i != 0)
								{
									modifiedPath += "|";
								}

								float parsePath = CommonUtillity.FloatParse(splitPath[i]);

								parsePath = nowValueArray[i] - parsePath;

								modifiedPath += parsePath;
							}
							break;
					}

					break;

				// The text is parsed with int.Parse, so text that is not an integer throws before
				// anything is written.
				case TypeBase.Integer:
					int updateIntPath = int.Parse(modifiedPath);
					int nowValueInt = paramsControler.GetObject<int>(data.label);
					switch(data.setType)
					{
						case SetType.Set: break;
						case SetType.Add: modifiedPath = (nowValueInt + updateIntPath).ToString(); break;
						case SetType.Dec: modifiedPath = (nowValueInt - updateIntPath).ToString(); break;
					}

					break;
			}

			switch (data.type)
			{
				// Reference is sent through UpdateFloat with the text as it stands. Bool is
				// written from the text with no arithmetic.
				case TypeBase.Reference:
				case TypeBase.Float: paramsControler.UpdateFloat(data.label, modifiedPath); break;
				case TypeBase.FloatArray: paramsControler.UpdateFloatArray(data.label, modifiedPath); break;
				case TypeBase.Bool: paramsControler.UpdateBool(data.label, modifiedPath); break;
				case TypeBase.Integer: paramsControler.UpdateInteger(data.label, modifiedPath); break;
				// The GameObject found under setLabel is stored under label and also kept in
				// _object.
				case TypeBase.Object:
					paramsControler.UpdateGameObject(data.label, paramsControler.GetObject<GameObject>(data.setLabel));
					_object = paramsControler.GetObject<GameObject>(data.setLabel);
					break;
			}

			return TypeStatus.Success;
		}
	}
}
