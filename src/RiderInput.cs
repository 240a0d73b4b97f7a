/*
 * Gathers the rider's controls into one WMultiInput per action: movement, jump, dash, turn, tag,
 * tagPress and pause. Init takes controls at fixed indices from game.input into per-device fields.
 * It then links the serialized touch controls onto the keyboard ones and bundles each action's
 * sources by kind into arrays. Init must run before any WMultiInput field is read, since they stay
 * unset until then.
 */
using UnityEngine;

[System.Serializable]
public class RiderInput {
	public bool enabled;
	public WMultiInput movement;
	public WMultiInput jump;
	public WMultiInput dash;
	public WMultiInput turn;
	public WMultiInput tag;
	public WMultiInput tagPress;
	public WMultiInput pause;

	//Controller (WII, PS3, XBOX, Joystick)	
	public WStick x_movement;
	public WButton x_jump;
	public WButton x_turn;
	public WButton x_dash_d;
	public WButton x_tag_d;
	public WButton x_tagPress_d;
	public WAxis x_dash;
	public WAxis x_tag;
	public WAxis x_tagPress;

	public WButton x_pause;

	//Keyboard
	public WDPad kb_movement;
	public WButton kb_jump;
	public WButton kb_dash;
	public WButton kb_turn;
	public WButton kb_tag;
	public WButton kb_tagPress;
	public WButton kb_pause;

	public WButton m_jump;
	public WButton m_dash;
	public WButton m_turn;
	public WButton m_tag;
	public WButton m_tagPress;

	//Touch
	public WDPad t_movement;
	public WTouchButton t_jump;
	public WTouchButton t_dash;
	public WTouchButton t_turn;
	public WTouchButton t_tag;
	public WTouchButton t_tagPress;
	public WTouchButton t_pause;

	/// <summary>
	/// Several actions share one source, so dash and tagPress both read it: controller button 2,
	/// keys 1 and 5, and the same axis.
	/// </summary>
	public void Init (WGame game) { // init input
		x_jump 			= game.input.buttons[0];
		x_turn 			= game.input.buttons[1];
		x_dash_d 		= game.input.buttons[2];
		x_tagPress_d 	= game.input.buttons[2];
		x_tag_d 		= game.input.buttons[3];

		x_pause 		= game.input.buttons[4];


		// Android reads movement from stick 3 and the tag and dash/tagPress axes from axes 2 and
		// 3; every other platform uses stick 0 and axes 0 and 1.
		if(Application.platform == RuntimePlatform.Android) {
			//Android
			x_movement 	= game.input.sticks[3];

			x_tag 		= game.input.axes[2];
			x_dash 		= game.input.axes[3];
			x_tagPress 	= game.input.axes[3];
		}
		else {
			//XBOX and Unknown Controllers
			x_movement 	= game.input.sticks[0];

			x_tag 		= game.input.axes[0];
			x_dash 		= game.input.axes[1];
			x_tagPress 	= game.input.axes[1];
		}

		kb_movement 	= game.input.DPads[0];
		kb_jump 		= game.input.keys[0];
		kb_dash 		= game.input.keys[1];
		kb_turn 		= game.input.keys[2];
		kb_tag 			= game.input.keys[3];
		kb_tagPress 	= game.input.keys[1];
		kb_pause 		= game.input.keys[8];

		m_jump 			= game.input.keys[4];
		m_dash 			= game.input.keys[5];
		m_turn 			= game.input.keys[6];
		m_tag 			= game.input.keys[7];
		m_tagPress 		= game.input.keys[5];



		// The keyboard controls must already be taken from game.input at this point, because the
		// touch pad's four direction entries and the touch buttons are written onto those keyboard
		// objects.
		kb_movement.x.plus 		= t_movement.x.plus;
		kb_movement.x.minus 	= t_movement.x.minus;
		kb_movement.y.plus 		= t_movement.y.plus;
		kb_movement.y.minus		= t_movement.y.minus;

		kb_jump.touch 			= t_jump;
		kb_turn.touch 			= t_turn;
		kb_tag.touch 			= t_tag;
		kb_tagPress.touch 		= t_tagPress;
		kb_pause.touch 			= t_pause;





		WButton[] jump_b 	= {x_jump, kb_jump, m_jump}; // we give arrays of buttons, so that each one isn't defined on its own
		WAxis[] jump_a 		= null;
		WStick[] jump_s 	= null;
		WDPad[] jump_d 		= null;
		WTouchButton[] jump_t = null;
		// Each WMultiInput takes five arrays in the order buttons, axes, sticks, d-pads and touch
		// buttons, with null for the kinds an action does not use.
		jump 				= new WMultiInput(jump_b, jump_a, jump_s, jump_d, jump_t);

		WButton[] dash_b 	= {kb_dash, m_dash, x_dash_d};
		// Dash and tag take an analog axis as well as buttons, so a controller axis and a digital
		// press both feed the same action.
		WAxis[] dash_a 		= {x_dash};
		WStick[] dash_s 	= null;
		WDPad[] dash_d 		= null;
		WTouchButton[] dash_t = null;
		dash 				= new WMultiInput(dash_b, dash_a, dash_s, dash_d, dash_t);

		WButton[] turn_b 	= {x_turn, kb_turn, m_turn};
		WAxis[] turn_a 		= null;
		WStick[] turn_s 	= null;
		WDPad[] turn_d 		= null;
		WTouchButton[] turn_t = null;
		turn 				= new WMultiInput(turn_b, turn_a, turn_s, turn_d, turn_t);

		WButton[] tag_b 	= {kb_tag, m_tag, x_tag_d};
		WAxis[] tag_a 		= {x_tag};
		WStick[] tag_s 		= null;
		WDPad[] tag_d 		= null;
		WTouchButton[] tag_t = null;
		tag 				= new WMultiInput(tag_b, tag_a, tag_s, tag_d, tag_t);

		WButton[] tagPress_b = {kb_tagPress, m_tagPress, x_tagPress_d};
		WAxis[] tagPress_a 	= {x_tagPress};
		WStick[] tagPress_s	= null;
		WDPad[] tagPress_d 	= null;
		WTouchButton[] tagPress_t = null;
		tagPress 			= new WMultiInput(tagPress_b, tagPress_a, tagPress_s, tagPress_d, tagPress_t);

		WButton[] pause_b 	= {kb_pause, x_pause};
		WAxis[] pause_a 	= null;
		WStick[] pause_s 	= null;
		WDPad[] pause_d 	= null;
		WTouchButton[] pause_t = null;
		pause 				= new WMultiInput(pause_b, pause_a, pause_s, pause_d, pause_t);



		WButton[] move_b 	= null;
		WAxis[] move_a 		= null;
		WStick[] move_s 	= {x_movement};
		WDPad[] move_d 		= {kb_movement};
		WTouchButton[] move_t = null;
		// Movement is fed only by a stick and a d-pad and by no buttons, so the touch pad reaches
		// it only through the directions copied onto kb_movement.
		movement 			= new WMultiInput(move_b, move_a, move_s, move_d, move_t);

	}
}
