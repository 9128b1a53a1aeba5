# Receiver configuration script saved by NetView Modem.
# Each block below sends one tab's commands to the receiver with sendBlock and prints the replies.
set board BOARD ;# board of the receiver the script was saved from
