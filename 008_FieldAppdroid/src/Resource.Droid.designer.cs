#pragma warning disable 1591

// The resource ids the Common.Droid and Field.Droid files read, new and unique beside those of the
// other Resource pieces. Their layouts and drawables are not packaged on this machine; the ids name them.
namespace FieldApp.droid {

	public partial class Resource {
		
		public partial class Color {
			
			// aapt resource value: 0x7f050000
			public const int primary = 2131034112;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Dimension {
			
			// aapt resource value: 0x7f060000
			public const int camera_focus_area_size = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int form_photo_entry_height = 2131099649;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int Add = 2131165184;
			
			// aapt resource value: 0x7f070001
			public const int bottom_line_background = 2131165185;
			
			// aapt resource value: 0x7f070002
			public const int Camera = 2131165186;
			
			// aapt resource value: 0x7f070003
			public const int Close = 2131165187;
			
			// aapt resource value: 0x7f070004
			public const int DisclosureArrow = 2131165188;
			
			// aapt resource value: 0x7f070005
			public const int entry_rounded_border = 2131165189;
			
			// aapt resource value: 0x7f070006
			public const int Info = 2131165190;
			
			// aapt resource value: 0x7f070007
			public const int MinusSelected = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int registration_item_entry_quick_field_background = 2131165192;
			
			// aapt resource value: 0x7f070009
			public const int rounded_corners = 2131165193;
			
			// aapt resource value: 0x7f07000a
			public const int segmented_control_background = 2131165194;
			
			// aapt resource value: 0x7f07000b
			public const int segmented_control_first_background = 2131165195;
			
			// aapt resource value: 0x7f07000c
			public const int segmented_control_last_background = 2131165196;
			
			// aapt resource value: 0x7f07000d
			public const int segmented_control_onlychild_background = 2131165197;
			
			// aapt resource value: 0x7f07000e
			public const int selectable_item_background = 2131165198;
			
			// aapt resource value: 0x7f07000f
			public const int shape = 2131165199;
			
			// aapt resource value: 0x7f070010
			public const int TakePhotoButton = 2131165200;
			
			// aapt resource value: 0x7f070011
			public const int thumbs_down_white = 2131165201;
			
			// aapt resource value: 0x7f070012
			public const int thumbs_up_white = 2131165202;
			
			// aapt resource value: 0x7f070013
			public const int Trash = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int Tree_ArrowDown = 2131165204;
			
			// aapt resource value: 0x7f070015
			public const int Tree_ArrowRight = 2131165205;
			
			// aapt resource value: 0x7f070016
			public const int user_avatar_circle = 2131165206;
			
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f080000
			public const int accessoryImage = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int accessorySpinnerView = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int accessoryView = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int addButtonContainer = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int addCountButton = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int addCountImage = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int addFromCameraButton = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int addImageButton = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int addSignatureImage = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int addSignatureLabel = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int addSignatureLayout = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int addSubtractButtonsContainer = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int addTaskContainer = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int approvalLabel = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int approvalLabelContainer = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int asteriskImage = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int badgeImage = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int buttonLabel = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int captionTextView = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int cardView = 2131230739;
			
			// aapt resource value: 0x7f080014
			public const int childContainer = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int circle = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int commentImage = 2131230742;
			
			// aapt resource value: 0x7f080017
			public const int counterDisplayValue = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int deleteIcon = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int deleteIconContainer = 2131230745;
			
			// aapt resource value: 0x7f08001a
			public const int detailView = 2131230746;
			
			// aapt resource value: 0x7f08001b
			public const int disclosureArrowImageView = 2131230747;
			
			// aapt resource value: 0x7f08001c
			public const int disclosureIcon = 2131230748;
			
			// aapt resource value: 0x7f08001d
			public const int documentImage = 2131230749;
			
			// aapt resource value: 0x7f08001e
			public const int dynamicInstanceSummaryLabel = 2131230750;
			
			// aapt resource value: 0x7f08001f
			public const int dynamicInstanceSummaryLabelContainer = 2131230751;
			
			// aapt resource value: 0x7f080020
			public const int editorContainer = 2131230752;
			
			// aapt resource value: 0x7f080021
			public const int emailLabel = 2131230753;
			
			// aapt resource value: 0x7f080022
			public const int etTextButton = 2131230754;
			
			// aapt resource value: 0x7f080023
			public const int etTextWrapper = 2131230755;
			
			// aapt resource value: 0x7f080024
			public const int expandArrow = 2131230756;
			
			// aapt resource value: 0x7f080025
			public const int expanderButton = 2131230757;
			
			// aapt resource value: 0x7f080026
			public const int fileStoreCellDescription = 2131230758;
			
			// aapt resource value: 0x7f080027
			public const int fileStoreCellDetail = 2131230759;
			
			// aapt resource value: 0x7f080028
			public const int fileStoreCellDrawing = 2131230760;
			
			// aapt resource value: 0x7f080029
			public const int fileStoreCellDropDownImage = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int fileStoreCellIcon = 2131230762;
			
			// aapt resource value: 0x7f08002b
			public const int fileStoreCellOfflineStatusIcon = 2131230763;
			
			// aapt resource value: 0x7f08002c
			public const int fileStoreCellText = 2131230764;
			
			// aapt resource value: 0x7f08002d
			public const int headerLinearLayout = 2131230765;
			
			// aapt resource value: 0x7f08002e
			public const int headingContainer = 2131230766;
			
			// aapt resource value: 0x7f08002f
			public const int helpTextView = 2131230767;
			
			// aapt resource value: 0x7f080030
			public const int horizontalDetailView = 2131230768;
			
			// aapt resource value: 0x7f080031
			public const int hourPicker = 2131230769;
			
			// aapt resource value: 0x7f080032
			public const int iconImageView = 2131230770;
			
			// aapt resource value: 0x7f080033
			public const int imageIcon = 2131230771;
			
			// aapt resource value: 0x7f080034
			public const int indenterView = 2131230772;
			
			// aapt resource value: 0x7f080035
			public const int infoImage = 2131230773;
			
			// aapt resource value: 0x7f080036
			public const int integerAddButton = 2131230774;
			
			// aapt resource value: 0x7f080037
			public const int integerSubtractButton = 2131230775;
			
			// aapt resource value: 0x7f080038
			public const int ivAccessory = 2131230776;
			
			// aapt resource value: 0x7f080039
			public const int ivIcon = 2131230777;
			
			// aapt resource value: 0x7f08003a
			public const int ivInfo = 2131230778;
			
			// aapt resource value: 0x7f08003b
			public const int ivStatus = 2131230779;
			
			// aapt resource value: 0x7f08003c
			public const int labelContainer = 2131230780;
			
			// aapt resource value: 0x7f08003d
			public const int lockImageView = 2131230781;
			
			// aapt resource value: 0x7f08003e
			public const int mainPhotoView = 2131230782;
			
			// aapt resource value: 0x7f08003f
			public const int minutePicker = 2131230783;
			
			// aapt resource value: 0x7f080040
			public const int moreButtonImageView = 2131230784;
			
			// aapt resource value: 0x7f080041
			public const int moreImageView = 2131230785;
			
			// aapt resource value: 0x7f080042
			public const int nameLabel = 2131230786;
			
			// aapt resource value: 0x7f080043
			public const int photoContainer = 2131230787;
			
			// aapt resource value: 0x7f080044
			public const int photoContainerScrollView = 2131230788;
			
			// aapt resource value: 0x7f080045
			public const int photoImage = 2131230789;
			
			// aapt resource value: 0x7f080046
			public const int photoImageView = 2131230790;
			
			// aapt resource value: 0x7f080047
			public const int photoMainContainer = 2131230791;
			
			// aapt resource value: 0x7f080048
			public const int photoRequiredImage = 2131230792;
			
			// aapt resource value: 0x7f080049
			public const int quickAddIcon = 2131230793;
			
			// aapt resource value: 0x7f08004a
			public const int rightButton = 2131230794;
			
			// aapt resource value: 0x7f08004b
			public const int rightButtonContainer = 2131230795;
			
			// aapt resource value: 0x7f08004c
			public const int rightButtonContainerChild = 2131230796;
			
			// aapt resource value: 0x7f08004d
			public const int segmenedControlContainer = 2131230797;
			
			// aapt resource value: 0x7f08004e
			public const int signatureImage = 2131230798;
			
			// aapt resource value: 0x7f08004f
			public const int statusContainer = 2131230799;
			
			// aapt resource value: 0x7f080050
			public const int statusTextView = 2131230800;
			
			// aapt resource value: 0x7f080051
			public const int subtractCountButton = 2131230801;
			
			// aapt resource value: 0x7f080052
			public const int surface_container = 2131230802;
			
			// aapt resource value: 0x7f080053
			public const int swSwitch = 2131230803;
			
			// aapt resource value: 0x7f080054
			public const int taskContainer = 2131230804;
			
			// aapt resource value: 0x7f080055
			public const int taskImage = 2131230805;
			
			// aapt resource value: 0x7f080056
			public const int textLabel = 2131230806;
			
			// aapt resource value: 0x7f080057
			public const int thumbnailImageView = 2131230807;
			
			// aapt resource value: 0x7f080058
			public const int titleLabel = 2131230808;
			
			// aapt resource value: 0x7f080059
			public const int titleView = 2131230809;
			
			// aapt resource value: 0x7f08005a
			public const int toolbarTitleTextView = 2131230810;
			
			// aapt resource value: 0x7f08005b
			public const int toolbarTitleView = 2131230811;
			
			// aapt resource value: 0x7f08005c
			public const int toolbarTitleViewContainer = 2131230812;
			
			// aapt resource value: 0x7f08005d
			public const int treeviewContainer = 2131230813;
			
			// aapt resource value: 0x7f08005e
			public const int treeviewExpandBtn = 2131230814;
			
			// aapt resource value: 0x7f08005f
			public const int treeviewExpandContainer = 2131230815;
			
			// aapt resource value: 0x7f080060
			public const int treeviewIndentView = 2131230816;
			
			// aapt resource value: 0x7f080061
			public const int treeviewTitle = 2131230817;
			
			// aapt resource value: 0x7f080062
			public const int tvAccessory = 2131230818;
			
			// aapt resource value: 0x7f080063
			public const int tvBody = 2131230819;
			
			// aapt resource value: 0x7f080064
			public const int tvBottomLeft = 2131230820;
			
			// aapt resource value: 0x7f080065
			public const int tvDetail = 2131230821;
			
			// aapt resource value: 0x7f080066
			public const int tvFootnote = 2131230822;
			
			// aapt resource value: 0x7f080067
			public const int tvLabel = 2131230823;
			
			// aapt resource value: 0x7f080068
			public const int tvSummary = 2131230824;
			
			// aapt resource value: 0x7f080069
			public const int tvTitle = 2131230825;
			
			// aapt resource value: 0x7f08006a
			public const int tvTopRight = 2131230826;
			
			// aapt resource value: 0x7f08006b
			public const int userAvatar = 2131230827;
			
			// aapt resource value: 0x7f08006c
			public const int userInitials = 2131230828;
			
			// aapt resource value: 0x7f08006d
			public const int verticalDetailView = 2131230829;
			
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f120000
			public const int AppCompatDialogStyle = 2131886080;
			
		}
	}
}
#pragma warning restore 1591
