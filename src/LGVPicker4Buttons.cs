/*
 * Adds a third and a fourth button to the two-button picker, using the same stored-label and
 * optional-delegate pattern.
 */
using UnityEngine;

public class LGVPicker4Buttons : LGVPicker2Buttons
{
	// Делегаты для нажатия кнопок
	public OnButtonTouch onButton3TouchDelegat;
	public OnButtonTouch onButton4TouchDelegat;
	
	// Лейблы
	protected UILabel   Button3Label;
	protected UILabel   Button4Label;
	protected string    Button3LabelText;
	protected string    Button4LabelText;
	
	public void setButton3Label(string label)
	{
		Button3LabelText = label;
		if(Button3Label) Button3Label.text = Button3LabelText;
	}
	
	public void setButton4Label(string label)
	{
		Button4LabelText = label;
		if(Button4Label) Button4Label.text = Button4LabelText;
	}
	
	public void onButton3Touch()
	{
		if(onButton3TouchDelegat != null) onButton3TouchDelegat();
	}
	
	public void onButton4Touch()
	{
		if(onButton4TouchDelegat != null) onButton4TouchDelegat();
	}
	
	/// <summary>
	/// The base start runs first, so labels 1 and 2 are found and filled before labels 3 and 4, and
	/// text set before start reaches all four.
	/// </summary>
	public override void onStart() {
		base.onStart();
		Button3Label = this.find<UILabel>("Button3Label");
		Button4Label = this.find<UILabel>("Button4Label");
		
		if(Button3Label) Button3Label.text = Button3LabelText;
		if(Button4Label) Button4Label.text = Button4LabelText;
	}
}
