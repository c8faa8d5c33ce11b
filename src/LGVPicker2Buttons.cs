/*
 * A picker modal with two labelled buttons; each touch handler calls its delegate only when one is
 * assigned.
 */
using UnityEngine;

public class LGVPicker2Buttons : LGVPickerBase
{
	// Делегаты событий
	public delegate void OnButtonTouch();
	
	// Делегаты для нажатия кнопок
	public OnButtonTouch onButton1TouchDelegat;
	public OnButtonTouch onButton2TouchDelegat;
	
	// Лейблы
	protected UILabel   Button1Label;
	protected UILabel   Button2Label;
	protected string    Button1LabelText;
	protected string    Button2LabelText;

	/// <summary>
	/// Text set before start is stored and applied by onStart once the label named Button1Label is
	/// found; button 2 works the same way.
	/// </summary>
	public void setButton1Label(string label)
	{
		Button1LabelText = label;
		if(Button1Label) Button1Label.text = Button1LabelText;
	}
	
	public void setButton2Label(string label)
	{
		Button2LabelText = label;
		if(Button2Label) Button2Label.text = Button2LabelText;
	}
	
	public void onButton1Touch()
	{
		if(onButton1TouchDelegat != null) onButton1TouchDelegat();
	}
	
	public void onButton2Touch()
	{
		if(onButton2TouchDelegat != null) onButton2TouchDelegat();
	}
	
	/// <summary>
	/// The base start runs first, and it builds the body through create.
	/// </summary>
	public override void onStart() {
		base.onStart();
		Button1Label = this.find<UILabel>("Button1Label");
		Button2Label = this.find<UILabel>("Button2Label");
		
		if(Button1Label) Button1Label.text = Button1LabelText;
		if(Button2Label) Button2Label.text = Button2LabelText;
	}
}
