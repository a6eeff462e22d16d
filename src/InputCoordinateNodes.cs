/*
 * Graph action that takes an InputCoordinates component and a point. It outputs the first
 * configured rectangle containing that point, or the fallback rectangle from GetRectForPoint when
 * none does.
 */
using CalmScript;
using UnityEngine;

[ScriptNode("Input/Coordinates/Get Input Rectangle", "Find rectangle containing point.")]
public class InputCoordinateNodes : ScriptAction
{
    [ScriptPort("coordinateConfiguration", "Input coordinate configuration")]
    private InputPort<InputCoordinates> coordinateConfigurationPort = new InputPort<InputCoordinates>();

    [ScriptPort("inputCoordinates", "The input coordinates")]
    private InputPort<Vector2> inputCoordinatesPort = new InputPort<Vector2>();

    [ScriptPort("outputRectangle", "The rectangle containing input coordinate (if exist)")]
    private OutputPort<Rect> outputRectanglePort = new OutputPort<Rect>();

    protected override void OnExecuted()
    {
        // If either input is missing, it logs and returns before SetAsDone, so the action is not
        // marked done and the output port is not written.
        if (!coordinateConfigurationPort.IsSet())
        {
            LogError("no coordinate configuration set");
            return;
        }

        if (!inputCoordinatesPort.IsSet())
        {
            LogError("no input coordinates set");
            return;
        }

        Vector2 inputCoordinates = inputCoordinatesPort.GetValue();
        InputCoordinates coordinateConfiguration = coordinateConfigurationPort.GetValue();
        Rect foundRect = coordinateConfiguration.GetRectForPoint(inputCoordinates);

        outputRectanglePort.Value = foundRect;

        SetAsDone();
    }
}
